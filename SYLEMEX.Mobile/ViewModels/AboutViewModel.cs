/*
 * Shows the signed-in user from App.User on an about page, with a welcome text built from the name
 * and a command that opens a fixed page in the browser.
 */
using System;
using System.Windows.Input;
using SYLEMEX.Mobile.Models.Domain;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class AboutViewModel : BaseViewModel<ContentPage>
    {
        /// <summary>
        /// Read from App.User on every access, but nothing here raises a change for it or for
        /// WelcomeMessage.
        /// </summary>
        public User User => App.User;

        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://aka.ms/xamarin-quickstart"));
        }

        public ICommand OpenWebCommand { get; }

        public string WelcomeMessage => User != null ? $"Logged is as {User.FirstName} {User.LastName}" : "Not logged in";
    }
}
