/*
 * Handles the choice of server environment from a popup. Each handler closes the popup, navigates,
 * and only then sets App.Mode. ApiAccessService reads App.Mode on every request, so calls made
 * afterwards go to the chosen endpoint. DEV and UAT push a fresh login page whose view model title
 * names the environment.
 */
using SYLEMEX.Mobile.Configuration;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels.Popup
{
    public class EnvironmentSelectionPopup : BaseViewModel<Views.Popup.EnvironmentSelectionPopup>
    {
        public Command OnPRODUCTIONCommand { get; set; }
        public Command OnDEVCommand { get; set; }
        public Command OnUATCommand { get; set; }
        public EnvironmentSelectionPopup()
        {
            OnPRODUCTIONCommand = new Command(OnProduction);
            OnUATCommand = new Command(OnUat);
            OnDEVCommand = new Command(OnDev);
        }

        /// <summary>
        /// Production closes the popup, leaves a DEV or UAT login page and switches back to the
        /// production endpoint.
        /// </summary>
        private async void OnProduction()
        {
            await PopupNavigation.Instance.PopAsync(true);
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            App.Mode = EnvironmentModes.PRODUCTION;
            
        }
        private async void OnDev()
        {
            // A new page and view model are built on each choice, so no state from an earlier
            // login page carries over.
            var loginPage = new Views.LoginPage();
            var vm = new ViewModels.LoginViewModel() {  Title = "Login to SYLEMEX (DEV)"};
            loginPage.BindingContext = vm;


            await PopupNavigation.Instance.PopAsync(true);

            await Application.Current.MainPage.Navigation.PushAsync(loginPage);
            // The mode is set after navigation, so any request made while the push is still
            // running would use the previous mode.
            App.Mode = EnvironmentModes.DEV;
        }
        private async void OnUat()
        {
            var loginPage = new Views.LoginPage();
            var vm = new ViewModels.LoginViewModel() { Title = "Login to SYLEMEX (UAT)" };
            loginPage.BindingContext = vm;


            await PopupNavigation.Instance.PopAsync(true);

           await Application.Current.MainPage.Navigation.PushAsync(loginPage);
            App.Mode = EnvironmentModes.UAT;
        }
    }
}
