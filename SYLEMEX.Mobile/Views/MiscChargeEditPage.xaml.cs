/*
 * Content page whose only code builds its layout from compiled XAML when constructed.
 */
using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MiscChargeEditPage : ContentPage
	{
		public MiscChargeEditPage()
		{
			// Creates the controls declared in the page's XAML.
			InitializeComponent();
		}
    }
}
