/*
 * A popup page whose content comes entirely from its XAML, compiled at build time.
 */
using SYLEMEX.Mobile.ViewModels.Popup;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvironmentSelectionPopup : PopupPage
    {
		public EnvironmentSelectionPopup()
		{
			// Builds the XAML-declared elements, so code using them must come after this call.
			InitializeComponent();
        }
    }
}
