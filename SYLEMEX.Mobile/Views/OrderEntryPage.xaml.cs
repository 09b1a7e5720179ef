/*
 * Shows the order entry screen, rebuilding it on return if the signed-in user changed, and opens a
 * scanner popup given the UPC label and delete checkbox.
 */
using SYLEMEX.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderEntryPage : ContentPage
    {
        private readonly int _userId;
        public OrderEntryPage()
        {
            InitializeComponent();
            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {

            // Reloads the XAML content when the current user differs from the one captured at
            // construction.
            if(_userId != App.User.Id)
            {
                InitializeComponent();
            }
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            
            // The true argument animates the popup's appearance.
            await PopupNavigation.Instance.PushAsync(new XFScannerPage(UPCLabel, IsDeleteCheckbox), true);
        }
    }
}
