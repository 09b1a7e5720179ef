/*
 * Code-behind for a schedule list page: each time it appears it runs the bound view model's load
 * command, and selecting a schedule opens a detail page bound to a service-info view model for
 * that schedule's service.
 */
using System;
using SYLEMEX.Mobile.Models.Domain;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SYLEMEX.Mobile.ViewModels;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        readonly int _userId;

        public SchedulePage()
        {
            InitializeComponent();

            _userId = App.User.Id;
        }

        protected override void OnAppearing()
        {
            // Assumes the page's BindingContext is a ScheduleViewModel; another type makes the
            // cast throw.
            var viewModel = (ScheduleViewModel)BindingContext;
            if (viewModel.LoadScheduleCommand.CanExecute(0))
            {
                viewModel.LoadScheduleCommand.Execute(0);
            }
        }

        void ScheduleGrid_BindingContextChanged(object sender, EventArgs e)
        {
        }

        async void DataGrid_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var infoPage = new ScheduleInfoPage();
            
            // Clearing the selection sends a null SelectedItem, so no page is pushed.
            if (e.SelectedItem is Schedule schedule)
            {
                var viewModel = new ServiceInfoViewModel(schedule.ServiceId);
                infoPage.BindingContext = viewModel;
                await Application.Current.MainPage.Navigation.PushAsync(infoPage);
            }
        }
    }
}
