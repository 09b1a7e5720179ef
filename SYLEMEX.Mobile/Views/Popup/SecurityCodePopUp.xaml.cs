/*
 * Code-behind for a popup page whose content is defined in compiled XAML and built on
 * construction.
 */
using SYLEMEX.Mobile.ViewModels.Popup;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurityCodePopUp : PopupPage
    {
        public SecurityCodePopUp()
        {
            // Loads the XAML-defined content; without this call the popup would be empty.
            InitializeComponent();
        }
    }
}
