/*
 * Rebuilds the page's XAML content when it reappears after App.User has changed to a different Id.
 */
using SYLEMEX.Mobile.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceReportPage : ContentPage
    {
        private int _userId;
        public ServiceReportPage()
        {
            InitializeComponent();
            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {
            // Only a changed Id triggers a rebuild; the same user returning keeps the existing
            // content and state.
            if (_userId != App.User.Id)
            {
                InitializeComponent();
                _userId = App.User.Id;
            }
        }
    }
}
