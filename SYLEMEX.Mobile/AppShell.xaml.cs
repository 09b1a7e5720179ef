using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }

        async void OnMenuItemClicked(object sender, EventArgs e)
        {
            // Clears pushed pages first so the login route is not left beneath a stale navigation
            // stack.
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            // The "//" prefix makes an absolute route, replacing the shell stack with the
            // LoginPage tab.
            await Shell.Current.GoToAsync("//LoginPage");
            // The session is cleared in memory and in storage, so no request renews it and the next
            // start shows the login page again.
            App.Token = App.RefreshToken = null;
            await SecureStorage.SetAsync("Token", string.Empty);
            await SecureStorage.SetAsync("RefreshToken", string.Empty);
        }
    }
}
