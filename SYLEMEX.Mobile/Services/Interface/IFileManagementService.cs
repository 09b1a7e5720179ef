/*
 * Contract for listing server folders and the files in one folder by id, and for downloading a
 * file by id and name.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;
using SYLEMEX.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IFileManagementService
    {
        Task<IEnumerable<File>> GetFilesAsync(int folderId);

        Task<IEnumerable<Folder>> GetFoldersAsync();

        Task<FileResponseObject> DownloadAndOpenFile(int fileId, string name);
    }
}
