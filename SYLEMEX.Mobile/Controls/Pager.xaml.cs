/*
 * Code-behind for a XAML view that just loads its compiled layout when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pager : ContentView
    {
        public Pager()
        {
            InitializeComponent();
        }


    }
}
