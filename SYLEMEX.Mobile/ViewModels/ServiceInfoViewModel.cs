/*
 * Shows the details of one scheduled service fetched by its id, and opens either the confirmation
 * popup or the report page for it. The id constructor starts the load without awaiting it, so the
 * view model is returned while Schedule is still null. OnLoadSchedule sets IsBusy and clears it in
 * a continuation after LoadCharges. LoadCharges stores the fetched Schedule and then derives the
 * ServiceConfirmation text from it, while TraitFt is computed from Schedule each time it is read.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.ViewModels.Popup;
using SYLEMEX.Mobile.Views;
using SYLEMEX.Mobile.Views.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class ServiceInfoViewModel : BaseViewModel<ScheduleInfoPage>
    {
        public ServiceInfoViewModel()
        {
        }

        public ServiceInfoViewModel(int serviceId)
        {
            Title = "Service Info";
            ShowEnterReportCommand = new Command(OnShowEnterReportCommand);
            EditConfirmationCommand = new Command(OnEditConfirmationCommand);
            OnLoadSchedule(serviceId);
        }


        public Command ShowEnterReportCommand { get; }
        public Command EditConfirmationCommand { get; }

        public Schedule Schedule
        {
            get => _schedule;
            // Raises TraitFt after Schedule changes, so bindings re-read the suffix for the new
            // schedule.
            set { SetProperty(ref _schedule, value); OnPropertyChanged(nameof(TraitFt)); }
        }
        
        /// <summary>
        /// Computed from Schedule, which tells the view when it changes; the setter stores a field
        /// the getter never reads.
        /// </summary>
        public string TraitFt
        {
            get
            {
                if (!string.IsNullOrEmpty(_schedule?.Trait))
                {
                    // A non-empty Trait gets a feet suffix; an empty or null Trait, or no schedule
                    // at all, gives an empty string.
                    return " ft.";
                }
                else
                {
                    return string.Empty;
                }
            }
            set => SetProperty(ref _traitFt, value);
        }

        public string ServiceConfirmation
        {
            get => _serviceConfirmation;
            set => SetProperty(ref _serviceConfirmation, value);
        }

        private Schedule _schedule;
        private string _traitFt;
        private string _serviceConfirmation;

        /// <summary>
        /// Resolved from DependencyService on every access rather than held in a field.
        /// </summary>
        private IScheduleService ScheduleService => DependencyService.Get<IScheduleService>();

        private async void OnEditConfirmationCommand()
        {
            var page = new ScheduleInfoPopUp();
            // The popup's view model receives the Schedule loaded at the time of the tap, which is
            // null if the load has not finished.
            page.BindingContext = new ServiceConfirmationPopup
            {
                Schedule = Schedule
            };
            await PopupNavigation.Instance.PushAsync(page);

        }

        private async void OnShowEnterReportCommand()
        {
            var page = new ServiceReportPage();
            page.BindingContext = new ServiceReportViewModel(Schedule);
            // Pushed onto MainPage's navigation stack, so back navigation returns here.
            await Application.Current.MainPage.Navigation.PushAsync(page);
        }

        private async void OnLoadSchedule(int serviceId)
        {
            IsBusy = true;
            await LoadCharges(serviceId).ContinueWith(t => IsBusy = false);
        }

        private async Task LoadCharges(int serviceId)
        {
            try
            {
                SingleScheduleResponse response = await ScheduleService.GetScheduleByService(serviceId);
                // A non-OK status clears Schedule, so the page shows no service; only a thrown
                // exception reaches the catch and its toast.
                Schedule = (response.StatusCode == HttpStatusCode.OK) ? response.Schedule : null;
                HandleServiceConfirmation();
            }
            catch (Exception ex)
            {
                await Logger.LogException(ex);
                await Application.Current.MainPage.DisplayToastAsync(AlertString.DataLoadFailed, 3000);
            }
        }

        private void HandleServiceConfirmation()
        {
            // With no schedule, the previous ServiceConfirmation text is left unchanged.
            if (Schedule != null)
            {
                if (Schedule.ServiceConfirmation == null)
                {
                    ServiceConfirmation = "To be Confirmed";
                }
                else
                {
                    if (!Schedule.ServiceConfirmation.EstimatedDate.HasValue)
                    {
                        ServiceConfirmation = "No Date";
                    }
                    else
                    {
                        // Shows the estimated date as year, month and day joined by hyphens; a
                        // missing confirmation or a missing date gets placeholder text instead.
                        ServiceConfirmation = Schedule.ServiceConfirmation.EstimatedDate.Value.ToString("yyyy-MM-dd");
                    }
                }
            }
        }
    }
}
