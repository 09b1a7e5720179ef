// The phone stand-in's storage: the device's IFilesService, a folder on disk. Opening a file
// shows on the phone's screen which file was opened.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SYLEMEX.Mobile.Models.Event;
using SYLEMEX.Mobile.Service.Interface;

namespace Phone
{
    /// <summary>
    /// Downloads a file into a subfolder of StorageDirectory, then raises OnFileDownloaded with
    /// true; OpenFile opens nothing and only shows the path through the show callback.
    /// </summary>
    internal class FilesService : IFilesService
    {
        private readonly Action<string> _show;

        public FilesService(string storageDirectory, Action<string> show)
        {
            StorageDirectory = storageDirectory;
            _show = show;
        }

        public string StorageDirectory { get; }

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public async void DownloadFile(string url, string folder)
        {
            var path = Path.Combine(StorageDirectory, folder, Path.GetFileName(new Uri(url).LocalPath));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var client = new HttpClient())
            {
                File.WriteAllBytes(path, await client.GetByteArrayAsync(url));
            }
            OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
        }

        public Task OpenFile(string path)
        {
            _show($"opened file: {path}");
            return Task.CompletedTask;
        }
    }
}
