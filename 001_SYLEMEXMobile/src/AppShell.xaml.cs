using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Views;
using System;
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
        }
    }
}
