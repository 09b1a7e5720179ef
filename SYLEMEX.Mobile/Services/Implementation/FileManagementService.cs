/*
 * Lists folders and files from the file-management endpoints and downloads a file to open it on
 * the device. The list methods follow the dashboard pattern, where a failure yields a single
 * placeholder item that holds the error and status. GetFoldersAsync links each folder to its
 * children within the flat list it receives. DownloadAndOpenFile checks storage permission and
 * then passes the caller's file name to the file service provider, which decides where the file
 * lands.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class FileManagementService : IFileManagementService
    {
        private IRequestService RequestService => DependencyService.Get<IRequestService>();
        public IFileServiceProvider FileServiceProvider => DependencyService.Get<IFileServiceProvider>();

        public async Task<IEnumerable<File>> GetFilesAsync(int folderId)
        {
            ResponseObject response = await RequestService.SendRequest($"FileManagement/folders/{folderId}/files", RequestType.Get);

            if (response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<IEnumerable<File>>(response.Data);
            }

            // On failure this returns a one-item list whose File carries only ErrorMessage and
            // StatusCode.
            return new List<File>
            {
                new File
                {
                    ErrorMessage = response.ErrorMessage,
                    StatusCode = response.StatusCode
                }
            };
        }

        public async Task<IEnumerable<Folder>> GetFoldersAsync()
        {
            ResponseObject response = await RequestService.SendRequest($"FileManagement/folders", RequestType.Get);

            if (response.IsSuccess)
            {
                // The result is materialized as a List so that the child queries below can
                // enumerate it again and again.
                var folders = JsonConvert.DeserializeObject<List<Folder>>(response.Data);

                foreach (var folder in folders)
                {
                    // SubFolders is a lazy query over the whole flat list, so it is re-evaluated
                    // on each enumeration. For example, with folders 1 and 2 where folder 2 has
                    // ParentId 1, folder 1's SubFolders yields folder 2. Folder 2 also remains at
                    // the top level of the returned list, so callers that build a tree must pick
                    // out the roots themselves.
                    folder.SubFolders = folders.Where(child => child.ParentId == folder.FolderId);
                }

                return folders;
            }

            // The failure placeholder is a single Folder that holds only the error fields.
            return new List<Folder>
            {
                new Folder
                {
                    ErrorMessage = response.ErrorMessage,
                    StatusCode = response.StatusCode
                }
            };
        }

        public async Task<FileResponseObject> DownloadAndOpenFile(int fileId, string name)
        {
            FileResponseObject response = await RequestService.DownloadFile($"FileManagement/files/{fileId}/download");

            if (response.IsSuccess)
            {

                // The user is prompted only when storage-write permission is not already granted.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                // A refusal after the prompt shows an alert and is reported as MethodNotAllowed,
                // which keeps it apart from the BadRequest used for a save failure.
                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.StoragePermissionDenied, AlertString.Ok);
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.MethodNotAllowed;

                    return response;
                }

                // The caller-supplied name is passed on unchanged. The provider rejects any name
                // that resolves outside its JobFiles directory, and that rejection arrives here as
                // false.
                bool result = await FileServiceProvider.SaveAndOpenFile(name, response.Data);
                if (!result)
                {
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.BadRequest;
                }
            }

            return response;
        }
    }
}
