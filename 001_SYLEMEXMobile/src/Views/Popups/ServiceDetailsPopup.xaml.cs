using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using SYLEMEX.Mobile.ViewModels;
using SYLEMEX.Mobile.Models;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Effects;

namespace SYLEMEX.Mobile.Views.Popups
{
    public partial class ServiceDetailsPopup
    {
        public ServiceDetailsPopup(JobProductViewModel jobProduct)
        {
            InitializeComponent();

            // This binding is replaced at once by the next line, so the page binds to the details
            // view model, not the product.
            BindingContext = jobProduct;
            BindingContext = new ServiceDetailsViewModel(jobProduct);
            rpsComments.EmptyView = new Label() { Text = "No comments found." };
            grdRates.EmptyView = new Label() { Text = "No rates found." };
            // Effects are cleared on each grid after its empty-view label is set; each empty view
            // shows only when that collection has no items.
            grdRates.Effects.Clear();
            grdFrequency.EmptyView = new Label() { Text = "No frequencies found." };
            grdFrequency.Effects.Clear();
            grdMeasurements.EmptyView = new Label() { Text = "No measurements found." };
            grdMeasurements.Effects.Clear();
            grdProblemCodes.EmptyView = new Label() { Text = "No problem codes found." };
            grdProblemCodes.Effects.Clear();
        }

        void Close(object sender, System.EventArgs e)
        {
            // The pop is not awaited, so the handler returns while the popup is still closing.
            Navigation.PopPopupAsync();
        }
    }
}
