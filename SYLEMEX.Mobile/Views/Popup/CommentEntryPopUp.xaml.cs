/*
 * Popup page whose constructor only loads the layout from its paired XAML file.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SYLEMEX.Mobile.Views.Popup{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommentEntryPopUp : PopupPage
	{
		public CommentEntryPopUp()
		{
			// Must run first, before any control from the markup is touched.
			InitializeComponent();
		}
	}
}
