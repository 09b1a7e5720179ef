/*
 * Shows a schedule page that is rebuilt from its XAML when the signed-in user changes, and opens a
 * schedule popup from a button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleInfoPage : ContentPage
    {
        /// <summary>
        /// Id of the user the current content was built for.
        /// </summary>
        int _userId;

        public ScheduleInfoPage()
        {
            InitializeComponent();
            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {
            // The content is rebuilt only after a different user signs in.
            if (_userId != App.User.Id)
            {
                InitializeComponent();
                _userId = App.User.Id;
            }
        }

        protected override void OnDisappearing()
        {
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Each click pushes a new popup instance.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup.ScheduleInfoPopUp());
        }
    }
}
