/*
 * Contract for file storage. DownloadFile returns nothing and reports through the OnFileDownloaded
 * event, and OpenFile is awaited.
 */
using System.Threading.Tasks;
using SYLEMEX.Mobile.Models.Event;

namespace SYLEMEX.Mobile.Service.Interface
{
    public interface IFilesService
    {
        string StorageDirectory { get; }

        void DownloadFile(string url, string folder);

        event System.EventHandler<DownloadEventArgs> OnFileDownloaded;

        Task OpenFile(string path);
    }
}
