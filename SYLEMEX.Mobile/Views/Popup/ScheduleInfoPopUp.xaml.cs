/*
 * Code-behind for a popup page whose layout comes from compiled XAML; constructing it only builds
 * that layout.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using SYLEMEX.Mobile.ViewModels.Popup;
using AutoMapper;

namespace SYLEMEX.Mobile.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleInfoPopUp : PopupPage
    {
        public ScheduleInfoPopUp()
        {
            // Builds the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();

        }
    }
}
