/*
 * Gates the environment selection popup behind a code. Ok compares the entered text with
 * App.AppSettings.SecurityCode and, on a match, replaces this popup with
 * EnvironmentSelectionPopup.
 */
using SYLEMEX.Mobile.Resources;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels.Popup
{
    public class SecurityCodePopup : BaseViewModel<Views.Popup.SecurityCodePopUp>
    {
        private string _input;

        public SecurityCodePopup()
        {
            Title = "Security code";
            OkCommand = new Command(Ok);
            CancelCommand = new Command(Cancel);
        }

        public string Input {
            get => _input;
            set { SetProperty(ref _input, value); }
        }

        public Command OkCommand { get; set; }
        public Command CancelCommand { get; set; }

        private async void Cancel()
        {
            await PopupNavigation.Instance.PopAsync();

        }

        private async void Ok()
        {
            // Null or empty input is rejected before comparing, and the comparison is exact and
            // case-sensitive.
            if (!string.IsNullOrEmpty(Input) && Input == App.AppSettings.SecurityCode)
            {
                // This popup is popped first, so the selection popup sits above the original page
                // rather than above this one.
                await PopupNavigation.Instance.PopAsync(); // Security popup 
                await PopupNavigation.Instance.PushAsync(new Views.Popup.EnvironmentSelectionPopup());
            }
            else
            {
               // On a mismatch this popup stays open, so the code can be entered again.
               await Logger.LogError(AlertString.IncorrectSecurityCode);
               await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.IncorrectSecurityCode, AlertString.Ok);
            }
            
        }
    }
}
