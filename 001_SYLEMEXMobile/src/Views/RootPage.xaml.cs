using PopupModalDialog.DevFormsApp.Popups;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using System;

namespace SYLEMEX.Mobile.Views
{
    public partial class RootPage : ContentPage
    {
        public bool IsRunScanner { get; set; }

        public RootPage()
        {
            InitializeComponent();
            BindingContext = App.ScannerViewModel;
        }

        public async void ActionBtn_Clicked(object sender, EventArgs e)
        {
            // The callback runs the chosen action first and only then asks for the PIN, so the PIN
            // is checked after the work call has already finished.
            var action = new ActionPopup("Select an action:", txtOrderStatus.Text, async (option) =>
            {
                // Matching is case-insensitive against the option text; an option with no matching
                // case runs nothing but still opens the PIN prompt.
                switch (option.ToLower())
                {
                    case "start work":
                        await App.ScannerViewModel.StartWorkAsync();
                        break;
                    case "complete work":
                        await App.ScannerViewModel.CompleteWorkAsync("Completed", "");
                        break;
                    case "incomplete work":
                        // Incomplete work goes through the same completion call, with a status
                        // text and a second text argument in place of the empty one.
                        await App.ScannerViewModel.CompleteWorkAsync("Work unable to be Completed", "Work unable to be Completed");
                        break;
                    case "material usage":
                        await App.ScannerViewModel.GoMaterialUsageAsync(true, false);
                        break;
                    case "material return":
                        await App.ScannerViewModel.GoMaterialUsageAsync(true, true);
                        break;
                    case "skip work order":
                        await App.ScannerViewModel.GoAssignNextAsync();
                        break;
                }

                await PopupNavigation.Instance.PushAsync(new PinPopup("Enter PIN", (pin) =>
                {
                    // The PIN check is fire-and-forget: the popup callback returns before
                    // validation ends, and any exception surfaces from an async void method.
                    ProccessPinEntry(option, pin);
                }));
            });

            await PopupNavigation.Instance.PushAsync(action);
        }

        async void ProccessPinEntry(string action, string pin)
        {
            await App.ScannerViewModel.CheckValidPIN(action,pin);
        }

        async void Button_Clicked(object sender, System.EventArgs e)
        {
            await App.ScannerViewModel.GoServiceConfirmationAsync();
        }
    }
}
