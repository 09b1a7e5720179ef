/*
 * Shows the contents of one folder. Its child folders come from the list stored under "Folder" in
 * Application.Current.Properties, and its files are fetched from the file service. The folderId
 * constructor runs the parameterless one to set the title, creates the download command and starts
 * the file load. A download looks up the file's name in Files and reports a failed result in an
 * alert.
 */
using SYLEMEX.Mobile.Models;
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class FolderAndFileManagementViewModel : BaseViewModel<FolderAndFileManagementPage>
    {
        public Command DownloadCommand;
        private IEnumerable<Folder> _folders;
        private IEnumerable<File> _files;

        public IFileManagementService FileManagementService => DependencyService.Get<IFileManagementService>();
        public IEnumerable<Folder> Folders { get => _folders; set => SetProperty(ref _folders, value); }
        public IEnumerable<File> Files { get => _files; set => SetProperty(ref _files, value); }
        /// <summary>
        /// Unlike Folders and Files, these properties raise no change notification when set.
        /// </summary>
        public bool AreFoldersVisible { get; set; }
        public bool AreFilesVisible { get; set; }        
        public FolderAndFileManagementViewModel() : base()
        {
            Title = "File Management";
        }

        private async void OnDownloadCommand(object data)
        {
            // The command parameter must be the file's id as a boxed int. The cast runs before
            // IsBusy is set and outside the continuation.
            var fileId = (int)data;
            IsBusy = true;
            await DownloadFile(fileId).ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task DownloadFile(int fileId)
        {
            // The file must already be in Files. If it is not, FirstOrDefault returns null and
            // reading FileName throws, which the continuation in OnDownloadCommand shows.
            var result = await FileManagementService.DownloadAndOpenFile(fileId, Files.FirstOrDefault(x => x.FileId == fileId).FileName);
            // On failure, the same not-found text is logged whatever the cause, while the alert
            // shows the service's own ErrorMessage.
            if (!result.IsSuccess)
            {
                await Logger.LogError(AlertString.FileNotFound);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, result.ErrorMessage, AlertString.Ok);                
            }
        }

        public FolderAndFileManagementViewModel(int folderId) : this()
        {
            DownloadCommand = new Command(OnDownloadCommand);
            // This reads the list stored by FileManagementViewModel, and the indexer throws if
            // that key has not been stored yet.
            var folders = (IEnumerable<Folder>)Application.Current.Properties["Folder"];
            Folders = folders.Where(f => f.ParentId == folderId);
            // The file load is started but not awaited, so Files fills in later through its
            // property change after the constructor has returned.
            OnLoadFiles(folderId);
            if (Folders?.Count() > 0)
                AreFoldersVisible = true;
        }

        private async void OnLoadFiles(int folderId)
        {
            IsBusy = true;
            await LoadFiles(folderId).ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task LoadFiles(int folderId)
        {
            Files = await FileManagementService.GetFilesAsync(folderId);
        }
    }
}
