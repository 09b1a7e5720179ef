// Stand-in for the Rg.Plugins.Popup package, used because NuGet here does not serve it.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page. PopupNavigation keeps the stack of open popups; the
    /// phone host shows the top one.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>How the popup comes in and goes out; kept for the app's XAML, not played.</summary>
        public IPopupAnimation Animation { get; set; }
    }
}
