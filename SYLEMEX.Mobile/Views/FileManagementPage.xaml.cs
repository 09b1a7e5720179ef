/*
 * Shows a page with a list and, when a folder is picked from it, opens a folder-and-file page
 * bound to a view model for that folder's id.
 */
using SYLEMEX.Mobile.Models.ApiResponses.FileManagement;
using SYLEMEX.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileManagementPage : ContentPage
    {
        public FileManagementPage()
        {
            InitializeComponent();
        }
        private async void ListView_ItemSelected(
           object sender,
           SelectedItemChangedEventArgs e)
        {
            // Only Folder items navigate; a null selection from deselecting, or any other item
            // type, does nothing.
            if (e.SelectedItem is Folder folder)
            {
                var viewModel = new FolderAndFileManagementViewModel(folder.FolderId);
                var nextPage = new FolderAndFileManagementPage
                {
                    BindingContext = viewModel
                };
                await Application.Current.MainPage.Navigation.PushAsync(nextPage);
            }
        }
        protected override void OnAppearing()
        {
            // Loads the XAML content again each time the page appears.
            InitializeComponent();
        }
    }
}
