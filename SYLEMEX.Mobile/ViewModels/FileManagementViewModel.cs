/*
 * Loads the folder list once and keeps the full list in Application.Current.Properties under
 * "Folder". Only folders whose ParentId is 1 are shown. Search narrows the shown folders by a
 * case-insensitive match against part of FullName, and reset rebuilds the shown list from the
 * stored one. FolderAndFileManagementViewModel reads the same stored list to show a folder's
 * children.
 */
using SYLEMEX.Mobile.Models;
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class FileManagementViewModel : BaseViewModel<FileManagementPage>
    {
        private IEnumerable<Folder> _folders;
        private string _searchText;

        public IFileManagementService FileManagementService => DependencyService.Get<IFileManagementService>();
        public IEnumerable<Folder> Folders { get => _folders; set => SetProperty(ref _folders, value); }
        public string SearchText { get => _searchText; set => SetProperty(ref _searchText, value); }

        public Command OnSearchCommand { get; }
        public Command OnResetCommand { get; }
        public FileManagementViewModel() : base()
        {
            // Setup title
            Title = "File Management";
            OnSearchCommand = new Command(OnSearch);
            OnResetCommand = new Command(OnReset);
            OnLoadFolders();
        }

        private async Task LoadFolders()
        {
            var folders = await FileManagementService.GetFoldersAsync();
            // Replacing an existing entry keeps the store in step with the latest load; Add alone
            // would throw if the key were already present.
            if (Application.Current.Properties.ContainsKey("Folder"))
                Application.Current.Properties["Folder"] = folders;
            else
                Application.Current.Properties.Add("Folder", folders);

            Folders = folders.Where(f => f.ParentId == 1);
        }

        private async void OnLoadFolders()
        {
            IsBusy = true;
            await LoadFolders().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private void OnSearch()
        {
            // Empty or whitespace-only text leaves the shown list unchanged.
            if(!string.IsNullOrWhiteSpace(SearchText))
            {
                // The filter runs on the list already shown, so repeated searches stack. It is
                // also deferred, so SearchText is read each time Folders is enumerated. For
                // example, "inv" matches a FullName of "Annual Invoices".
                Folders = Folders.Where(f => f.FullName.ToLower().Contains(SearchText.ToLower()));
            }
        }

        private void OnReset()
        {
            SearchText = null;
            // Reset shows the ParentId 1 roots of the stored list again. It throws if the load has
            // not yet stored "Folder".
            Folders = ((IEnumerable<Folder>)Application.Current.Properties["Folder"]).Where(f => f.ParentId == 1);
        }
    }
}
