/*
 * Downloads a URL into a subfolder of the app's external files directory and opens saved files in
 * another app through a FileProvider content URI. DownloadFile does not wait for the download.
 * Callers learn the result only through OnFileDownloaded, which fires once per call. Errors are
 * logged, not thrown. The Dependency attribute registers the class so shared code can resolve it
 * as IFilesService.
 */
using Android.Content;
using Android.Webkit;
using AndroidX.Core.Content;
using SYLEMEX.Mobile.Droid;
using SYLEMEX.Mobile.Models.Event;
using SYLEMEX.Mobile.Service.Interface;
using SYLEMEX.Mobile.Services.Interface;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(FilesService))]
namespace SYLEMEX.Mobile.Droid
{
    public class FilesService : IFilesService
    {
        /// <summary>
        /// One client, shared by every instance and every download.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Resolved from DependencyService on each access rather than cached.
        /// </summary>
        private ILoggerService Logger => DependencyService.Get<ILoggerService>();

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        /// <summary>
        /// The app's own folder on external storage: it needs no storage permission, and the
        /// FileProvider in the manifest shares files under it with other apps.
        /// </summary>
        public string StorageDirectory => Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;

        public void DownloadFile(string url, string folder)
        {
            // The task is discarded, so DownloadAsync must catch its own errors and report the
            // outcome through the event.
            _ = DownloadAsync(url, folder);
        }

        private async Task DownloadAsync(string url, string folder)
        {
            bool fileSaved = false;
            try
            {
                string directory = Path.Combine(StorageDirectory, folder);
                Directory.CreateDirectory(directory);
                byte[] data = await _httpClient.GetByteArrayAsync(url);
                File.WriteAllBytes(Path.Combine(directory, Path.GetFileName(new Uri(url).LocalPath)), data);
                fileSaved = true;
            }
            catch (Exception ex)
            {
                await Logger.LogException(ex);
            }

            // Raised on success and on failure; the flag stays false if any step before it threw.
            OnFileDownloaded?.Invoke(this, new DownloadEventArgs(fileSaved));
        }

        /// <summary>
        /// Hands the file to whichever app views its type; throws when none is installed.
        /// </summary>
        public Task OpenFile(string path)
        {
            Context context = Android.App.Application.Context;
            Android.Net.Uri uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(path));
            // For example, "Report.PDF" becomes "pdf", the form the MIME lookup expects.
            string extension = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension) ?? "*/*");
            // NewTask is needed because the intent starts from the application context, not an
            // activity. The grant lets the viewer read the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
            context.StartActivity(intent);

            return Task.CompletedTask;
        }
    }
}
