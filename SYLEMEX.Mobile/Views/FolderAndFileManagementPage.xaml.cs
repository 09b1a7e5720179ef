/*
 * Code-behind for a folder-browsing page: an image button's ClassId is parsed into a file id for
 * the bound view model's DownloadCommand, and a selected folder opens a new page for that folder.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FolderAndFileManagementPage : ContentPage
    {
        public FolderAndFileManagementPage()
        {
            InitializeComponent();
        }

        private void ImageButton_OnClicked(object sender, EventArgs e)
        {
            // ClassId must be an integer string, so "42" gives file id 42; any other text makes
            // int.Parse throw.
            var fileId = int.Parse((sender as ImageButton).ClassId);
            // Assumes BindingContext is this view model, as set for pages opened below.
            var viewModel = (FolderAndFileManagementViewModel)BindingContext;
            if (viewModel.DownloadCommand.CanExecute(fileId))
            {
                viewModel.DownloadCommand.Execute(fileId);
            }
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var folder = e.SelectedItem as Folder;
            // Clearing the selection below raises this event again with a null item, which this
            // check ignores.
            if (folder != null)
            {
                var viewModel = new FolderAndFileManagementViewModel(folder.FolderId);
                var view = new FolderAndFileManagementPage { BindingContext = viewModel };
                await Application.Current.MainPage.Navigation.PushAsync(view);
                // Clearing the selection lets the same folder be opened again after going back.
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
