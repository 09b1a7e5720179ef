using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreliminaryPreviewPopUp : ContentPage
    {
        /// <summary>
        /// Popup page whose layout and bindings come from its compiled XAML file.
        /// </summary>
        public PreliminaryPreviewPopUp()
        {
            // Builds the controls declared in the XAML, so it must run before any of them are
            // used.
            InitializeComponent();
        }
    }
}
