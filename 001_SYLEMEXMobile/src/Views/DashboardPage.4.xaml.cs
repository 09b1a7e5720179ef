using Xamarin.Forms;

namespace SYLEMEX.Mobile.Views
{
    public partial class DashboardPage : ContentPage
    {
        private sealed partial class JobCardTemplate
        {
            internal object[] parentValues;
            internal DashboardPage root;
        }
    }
}
