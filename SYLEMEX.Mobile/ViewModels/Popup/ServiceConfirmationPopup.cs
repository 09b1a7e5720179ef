/*
 * Drives a popup that creates, updates or deletes the service confirmation of one Schedule. The
 * user either picks a date (first option) or confirms without one (second option). Save checks the
 * date against the schedule's window, then posts a new confirmation or puts over the existing one
 * through IScheduleService. After Save or Delete, the popup closes and the service info page is
 * rebuilt, and only then is the result shown in an alert. IsBusy is raised for each call and reset
 * in finally, validation exits included.
 */
using AutoMapper;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using Rg.Plugins.Popup.Services;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels.Popup
{
    public class ServiceConfirmationPopup : BaseViewModel<Views.Popup.ScheduleInfoPopUp>
    {
        private Schedule _schedule;
        private bool _isDeleteVisible;
        private bool _isSelectedFirst = true;
        private bool _isSelectedSecond;
        private DateTime? _selectedDate;
        private bool _isDataVisible = true;
        private bool _hasDateError;

        /// <summary>
        /// Both services are resolved from DependencyService on every access, not cached.
        /// </summary>
        public IScheduleService ScheduleService => DependencyService.Get<IScheduleService>();
        public IMapper Mapper => DependencyService.Get<IMapper>();
        public Schedule Schedule
        {
            get => _schedule;
            set
            {
                // Delete is offered only when the schedule already has a confirmation; a null
                // schedule hides it.
                IsDeleteVisible = value?.ServiceConfirmation != null;
                SetProperty(ref _schedule, value);
            }
        }

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command DeleteCommand { get; }

        public ServiceConfirmationPopup()
        {
            Title = "Service Confirmation";
            SaveCommand = new Command(Save);
            CancelCommand = new Command(Cancel);
            DeleteCommand = new Command(Delete);
        }
        public ServiceConfirmationPopup(Schedule schedule)
        {
            _schedule = schedule;
        }

        private async void Delete()
        {
            try
            {
                IsBusy = true;
                // Only 204 NoContent counts as a successful delete; any other status keeps the
                // local confirmation and shows response.ErrorMessage.
                var response = await ScheduleService.DeleteServiceConfirmation(Schedule.ServiceId);
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    Schedule.ServiceConfirmation = null;
                }

                await SendInfoPopup();//toggle information screen. (Delete button available / not)
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Success, AlertString.ServiceConfirmationSuccessfullyDeleted, AlertString.Ok);
                }
                else
                {
                    await Logger.LogError(response.ErrorMessage);
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, response.ErrorMessage, AlertString.Ok);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void Cancel()
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void Save()
        {
            try
            {
                IsBusy = true;

                // The first option needs a date, which can come from the user or, through the
                // SelectedDate getter, from the existing confirmation.
                if(SelectedDate == null && IsSelectedFirst) 
                {
                    HasDateError = true;
                    return; // No date selection error
                }
                // Validate date selection
                if (SelectedDate != null && (SelectedDate < Schedule.EarliestDate || SelectedDate > Schedule.LatestDate))
                {
                    HasDateError = true;
                    return; // Date selection error
                }

                HasDateError = false;
                // The second option sends a null date. The request type is Post while no
                // confirmation exists and Put once one does, so a repeat Save updates rather than
                // creates.
                var response = await ScheduleService.ServiceConfirmation(_schedule.ServiceId, (IsSelectedSecond ? null : SelectedDate), Schedule.ServiceConfirmation == null ? RequestType.Post : RequestType.Put);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    // Both 201 Created and 200 OK count as success, and the response is mapped
                    // into the schedule's confirmation.
                    Schedule.ServiceConfirmation = Mapper.Map<ServiceConfirmation>(response);
                }

                await SendInfoPopup();//toggle information screen. (Delete button available / not)
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                   
                    // The alert wording depends on whether the server returned an estimated date.
                    var messageAlert = response.EstimatedDate != null ? AlertString.ServiceConfirmedWithDate : AlertString.ServiceConfirmedWithoutDate;
                    await Application.Current.MainPage.DisplayAlert(AlertString.Success, messageAlert, AlertString.Ok); 
                }
                else
                {
                    await Logger.LogError(response.ErrorMessage);
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, response.ErrorMessage, AlertString.Ok);
                }
            }
            finally
            {
                IsBusy = false;
            }
          
        }

        /// <summary>
        /// Closes the popup, pops the current page without animation, and pushes a new
        /// ScheduleInfoPage. That page is bound to a fresh ServiceInfoViewModel for the same
        /// service id, so the info screen and its Delete availability are rebuilt from the updated
        /// confirmation.
        /// </summary>
        public async Task SendInfoPopup() {

            await PopupNavigation.Instance.PopAsync(true);
            var serviceInfoPage = new Views.ScheduleInfoPage();

            var vm = new ServiceInfoViewModel(Schedule.ServiceId);
            serviceInfoPage.BindingContext = vm;
            await Application.Current.MainPage.Navigation.PopAsync(false);
            await Application.Current.MainPage.Navigation.PushAsync(serviceInfoPage);
           
        }
       
        public bool IsDeleteVisible
        {
            get => _isDeleteVisible;
            set { SetProperty(ref _isDeleteVisible, value); }
        }

        public bool IsSelectedFirst
        {
            get => _isSelectedFirst;
            set { SetProperty(ref _isSelectedFirst, value); }
        }

        public bool IsSelectedSecond
        {
            get => _isSelectedSecond;
            set { SetProperty(ref _isSelectedSecond, value);
                // Switching to the no-date option clears any earlier date error.
                HasDateError = false;
            }
        }

        public DateTime? SelectedDate
        {
            // The user's pick takes precedence; until then an existing confirmation's date shows.
            get => _selectedDate ?? Schedule?.ServiceConfirmation?.EstimatedDate;
            set { SetProperty(ref _selectedDate, value); }
        }

        public bool IsDataVisible
        {
            get => _isSelectedSecond;
            set { SetProperty(ref _isDataVisible, value); }
        }

        public bool HasDateError
        {
            get => _hasDateError;
            set { SetProperty(ref _hasDateError, value); }
        }
    }
}
