// Stand-in for the Xamarin.CommunityToolkit package, used because NuGet here does not serve it.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ToastExtensions
    {
        /// <summary>
        /// Shows a short message on the phone's screen: the phone host subscribes to the
        /// "Phone.Toast" message and prints the text.
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            MessagingCenter.Send<object, string>(element, "Phone.Toast", message);
            return Task.CompletedTask;
        }
    }
}
