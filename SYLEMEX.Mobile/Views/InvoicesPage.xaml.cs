using SYLEMEX.Mobile.Models.ApiResponses.Invoice;
using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.ViewModels.Popup;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicesPage : ContentPage
    {
        public InvoicesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the grid selection changes; items that are not an InvoiceModel, including a
        /// null selection, are ignored.
        /// </summary>
        private async void DataGrid_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is InvoiceModel invoice)
            {
                var popup = new PreliminaryPreviewPopUp();
                // The preview view model is built from the selected invoice's id alone.
                var viewModel = new InvoicePreviewViewModel(null, invoice.InvoiceId);
                // The binding context is set before the push, so the popup binds to this invoice
                // when it appears.
                popup.BindingContext = viewModel;
                await Application.Current.MainPage.Navigation.PushAsync(popup);
            }
        }
    }
}
