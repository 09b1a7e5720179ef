using SYLEMEX.Mobile.Services;
using SYLEMEX.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    public partial class ServiceReportPage : ContentPage
    {

    }
}
