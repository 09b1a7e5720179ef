/*
 * Writes downloaded bytes into a "JobFiles" directory under the platform storage directory and
 * then opens the file with the platform file service. A name that resolves outside that directory,
 * and any exception during creation, writing or opening, are logged and reported as false instead
 * of being thrown.
 */
using SYLEMEX.Mobile.Service.Interface;
using SYLEMEX.Mobile.Services.Interface;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class FileServiceProvider : IFileServiceProvider
    {
        ILoggerService Logger => DependencyService.Get<ILoggerService>();
        private IFilesService FilesService => DependencyService.Get<IFilesService>();

        public async Task<bool> SaveAndOpenFile(string name, byte[] data)
        {
            try
            {
                // The directory is created on first use if it does not exist yet.
                string jobFilesDirectory = Path.Combine(FilesService.StorageDirectory, "JobFiles");

                if (!Directory.Exists(jobFilesDirectory))
                {
                    Directory.CreateDirectory(jobFilesDirectory);
                }

                // The base path gets exactly one trailing separator so that the prefix check below
                // cannot match a sibling directory such as "JobFilesX".
                string basePath = Path.GetFullPath(jobFilesDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments before the check. For example, the name
                // "../x.pdf" resolves into the storage directory itself, fails the StartsWith
                // test, and returns false.
                string filePath = Path.GetFullPath(Path.Combine(basePath, name));
                if (!filePath.StartsWith(basePath, StringComparison.Ordinal))
                {
                    await Logger.LogError($"File name '{name}' does not resolve to a location inside the job files directory.");
                    return false;
                }

                // FileMode.Create truncates an existing file of the same name, so repeated
                // downloads overwrite it.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    await fs.WriteAsync(data, 0, data.Length);
                    // The stream is closed before the viewer starts, so the whole file is on disk
                    // and no handle is held.
                    fs.Close();
                    await FilesService.OpenFile(filePath);

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and false is returned. The calling services turn that
                // false into BadRequest.
                await Logger.LogException(ex);
                return false;
            }
        }
    }
}
