/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout when constructed and
 * builds it again each time the page appears.
 */
using SYLEMEX.Mobile.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerConfigPage : ContentPage
    {
        public ScannerConfigPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs the XAML setup again on every appearance, so the page's controls are recreated
            // each time it is shown.
            InitializeComponent();
        }

    }
}
