/*
 * Code-behind for a charges page whose bound ChargesViewModel does the loading and preview work,
 * while the page itself handles navigation. Each time the page appears, it runs the view model's
 * load command if that command can execute. Tapping a service charge or a miscellaneous charge
 * pushes a detail or edit page with a newly built view model, and the new-charge button pushes the
 * edit page in create mode.
 */
using System;
using SYLEMEX.Mobile.Models.ApiResponses.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using SYLEMEX.Mobile.Models.ApiResponses.MiscCharge;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChargesPage : ContentPage
    {
        private readonly int _userId;
        public ChargesPage()
        {
            InitializeComponent();
            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {
            // The direct cast throws if BindingContext is not a ChargesViewModel, so the binding
            // must be set before the page appears.
            var viewModel = (ChargesViewModel)BindingContext;
            if (viewModel.LoadChargesCommand.CanExecute(0))
                viewModel.LoadChargesCommand.Execute(0);
        }
        private async void ServiceCharge_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // The pattern match also skips a null SelectedItem, such as when the selection is
            // cleared.
            if (e.SelectedItem is ChargeModel charge)
            {
                ScheduleInfoPage nextPage = new ScheduleInfoPage();
                var serviceViewModel = new ServiceInfoViewModel(charge.ServiceId);
                nextPage.BindingContext = serviceViewModel;
                await Application.Current.MainPage.Navigation.PushAsync(nextPage);
            }
        }

        private async void MiscCharge_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem is MiscCharges miscCharge)
            {
                // A charge already approved by a manager stops here with an alert and is not
                // opened for editing.
                if (miscCharge.ApprovalStatus == ApprovalStatus.ApprovedByManager)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error,
                        AlertString.MiscChargeApprovedByManager, AlertString.Ok);
                    return;
                }
                MiscChargeEditPage nextPage = new MiscChargeEditPage();
                var viewModel = new MiscChargeEditViewModel(miscCharge.ChargeId, false);
                nextPage.BindingContext = viewModel;
                await Application.Current.MainPage.Navigation.PushAsync(nextPage);
            }
        }

        private async void NewMiscCharge_OnClicked(object sender, EventArgs eventArgs)
        {

            MiscChargeEditPage nextPage = new MiscChargeEditPage();
            // This passes no charge id and true, unlike the existing id and false used when a
            // listed charge is selected.
            var viewModel = new MiscChargeEditViewModel(null, true);
            nextPage.BindingContext = viewModel;
            await Application.Current.MainPage.Navigation.PushAsync(nextPage);
        }

        private void PreliminaryPreviewPopUp_OnClicked(object sender, EventArgs e)
        {
            var viewModel = (ChargesViewModel)BindingContext;
            if (viewModel.PreliminaryButtonCommand.CanExecute(true))
                viewModel.PreliminaryButtonCommand.Execute(new object());
        }
    }
}
