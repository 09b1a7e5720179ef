// Stand-in for the Rg.Plugins.Popup package, used because NuGet here does not serve it.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class PopupNavigationExtensions
    {
        /// <summary>Closes the top popup, whichever page's navigation is used.</summary>
        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
