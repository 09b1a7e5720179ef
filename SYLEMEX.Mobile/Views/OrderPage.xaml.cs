/*
 * Lists orders and opens an entry page for a tapped order, rebuilding the page in OnAppearing when
 * the signed-in user has changed since it was built.
 */
using System;
using SYLEMEX.Mobile.Models.ApiResponses.Order;
using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : ContentPage
    {
        /// <summary>
        /// Holds the App.User id that the page was last built for, so OnAppearing can detect a user
        /// change.
        /// </summary>
        private int _userId;

        public OrderPage()
        {
            InitializeComponent();
            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {
            // Only a different signed-in user gets a rebuilt page and view model; the same user
            // keeps the loaded orders and page.
            if (_userId != App.User.Id)
            {
                InitializeComponent();
                _userId = App.User.Id;
            }
        }

        private async void DataGrid_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var detailsPage = new OrderEntryPage();
            // A selection that isn't an OrderJobModel, such as null, leaves the new page unused
            // and navigates nowhere.
            if (e.SelectedItem is OrderJobModel job)
            {
                // The entry view model gets only the job's ServiceID.
                var viewModel = new OrderEntryViewModel(job.ServiceID);
                detailsPage.BindingContext = viewModel;
                await Application.Current.MainPage.Navigation.PushAsync(detailsPage);
            }
        }
    }
}
