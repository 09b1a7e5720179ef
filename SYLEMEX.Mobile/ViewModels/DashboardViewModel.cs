/*
 * Drives a dashboard page with two loads: service notifications split into four lists with counted
 * labels, and confirmed services for a seven-day range starting at FromDate, spread across seven
 * day columns. The constructor sets the first range and starts both loads. The week commands shift
 * FromDate and ToDate by seven days and reload only the calendar. Each load raises IsBusy, and its
 * continuation clears it and passes the finished task to ShowFault. Bound values change through
 * SetProperty, or through an explicit OnPropertyChanged for the computed ShowErrorMessage.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Dashboard;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class DashboardViewModel : BaseViewModel<DashboardPage>
    {
        #region Variable

        private string _errorMessage;
        private IEnumerable<ServiceNotification> _comingDueIn48Hours;
        private IEnumerable<ServiceNotification> _unconfirmedServices;
        private IEnumerable<ServiceNotification> _savedServices;
        private IEnumerable<ServiceNotification> _confirmedWithoutDateServices;
        private DateTime _fromDate;
        private DateTime _toDate;
        private IEnumerable<ScheduleModel> _mondayConfirmedServices;
        private IEnumerable<ScheduleModel> _tuesdayConfirmedServices;
        private IEnumerable<ScheduleModel> _wednesdayConfirmedServices;
        private IEnumerable<ScheduleModel> _thursdayConfirmedServices;
        private IEnumerable<ScheduleModel> _fridayConfirmedServices;
        private IEnumerable<ScheduleModel> _saturdayConfirmedServices;
        private IEnumerable<ScheduleModel> _sundayConfirmedServices;
        private string _comingDueIn48HoursLabel;
        private string _unconfirmedServicesLabel;
        private string _savedServicesLabel;
        private string _confirmedWithoutDateServicesLabel;
        private string _dateFilterLabel;
        private string _mondayLabel;
        private string _tuesdayLabel;
        private string _wednesdayLabel;
        private string _thursdayLabel;
        private string _fridayLabel;
        private string _saturdayLabel;
        private string _sundayLabel;
        private int _mondayCount;
        private int _tuesdayCount;
        private int _wednesdayCount;
        private int _thursdayCount;
        private int _fridayCount;
        private int _saturdayCount;
        private int _sundayCount;
        /// <summary>
        /// The service is fetched from DependencyService on every access rather than stored, so
        /// each load asks for it again.
        /// </summary>
        public IDashboardService DashboardService => DependencyService.Get<IDashboardService>();
        public string ComingDueIn48HoursLabel { get => _comingDueIn48HoursLabel; set => SetProperty(ref _comingDueIn48HoursLabel, value); }
        public string UnconfirmedServicesLabel { get => _unconfirmedServicesLabel; set => SetProperty(ref _unconfirmedServicesLabel, value); }
        public string SavedServicesLabel { get => _savedServicesLabel; set => SetProperty(ref _savedServicesLabel, value); }
        public string MondayLabel { get => _mondayLabel; set => SetProperty(ref _mondayLabel, value); }
        public string TuesdayLabel { get => _tuesdayLabel; set => SetProperty(ref _tuesdayLabel, value); }
        public string WednesdayLabel { get => _wednesdayLabel; set => SetProperty(ref _wednesdayLabel, value); }
        public string ThursdayLabel { get => _thursdayLabel; set => SetProperty(ref _thursdayLabel, value); }
        public string FridayLabel { get => _fridayLabel; set => SetProperty(ref _fridayLabel, value); }
        public string SaturdayLabel { get => _saturdayLabel; set => SetProperty(ref _saturdayLabel, value); }
        public string SundayLabel { get => _sundayLabel; set => SetProperty(ref _sundayLabel, value); }
        public int MondayCount { get => _mondayCount; set => SetProperty(ref _mondayCount, value); }
        public int TuesdayCount { get => _tuesdayCount; set => SetProperty(ref _tuesdayCount, value); }
        public int WednesdayCount { get => _wednesdayCount; set => SetProperty(ref _wednesdayCount, value); }
        public int ThursdayCount { get => _thursdayCount; set => SetProperty(ref _thursdayCount, value); }
        public int FridayCount { get => _fridayCount; set => SetProperty(ref _fridayCount, value); }
        public int SaturdayCount { get => _saturdayCount; set => SetProperty(ref _saturdayCount, value); }
        public int SundayCount { get => _sundayCount; set => SetProperty(ref _sundayCount, value); }
        #endregion
        #region Properties
        public string ConfirmedWithoutDateServicesLabel { get => _confirmedWithoutDateServicesLabel; set => SetProperty(ref _confirmedWithoutDateServicesLabel, value); }
        public string DateFilterLabel { get => _dateFilterLabel; set => SetProperty(ref _dateFilterLabel, value); }
        public IEnumerable<ServiceNotification> ComingDueIn48Hours { get => _comingDueIn48Hours; set => SetProperty(ref _comingDueIn48Hours, value); }
        public IEnumerable<ServiceNotification> UnconfirmedServices { get => _unconfirmedServices; set => SetProperty(ref _unconfirmedServices, value); }
        public IEnumerable<ServiceNotification> SavedServices { get => _savedServices; set => SetProperty(ref _savedServices, value); }
        public IEnumerable<ServiceNotification> ConfirmedWithoutDateServices { get => _confirmedWithoutDateServices; set => SetProperty(ref _confirmedWithoutDateServices, value); }
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                SetProperty(ref _errorMessage, value);
                // ShowErrorMessage has no backing field, so its change must be raised here
                // whenever ErrorMessage changes; without it, a binding to ShowErrorMessage would
                // keep its old value.
                OnPropertyChanged(nameof(ShowErrorMessage));
            }
        }
        public bool ShowErrorMessage => !string.IsNullOrWhiteSpace(ErrorMessage);
        /// <summary>
        /// FromDate and ToDate move together: the constructor sets ToDate six days after FromDate,
        /// and both navigation handlers add the same seven-day step to each.
        /// </summary>
        public DateTime FromDate { get => _fromDate; set => SetProperty(ref _fromDate, value); }
        public DateTime ToDate { get => _toDate; set => SetProperty(ref _toDate, value); }
        public IEnumerable<ScheduleModel> MondayConfirmedServices { get => _mondayConfirmedServices; set => SetProperty(ref _mondayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> TuesdayConfirmedServices { get => _tuesdayConfirmedServices; set => SetProperty(ref _tuesdayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> WednesdayConfirmedServices { get => _wednesdayConfirmedServices; set => SetProperty(ref _wednesdayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> ThursdayConfirmedServices { get => _thursdayConfirmedServices; set => SetProperty(ref _thursdayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> FridayConfirmedServices { get => _fridayConfirmedServices; set => SetProperty(ref _fridayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> SaturdayConfirmedServices { get => _saturdayConfirmedServices; set => SetProperty(ref _saturdayConfirmedServices, value); }
        public IEnumerable<ScheduleModel> SundayConfirmedServices { get => _sundayConfirmedServices; set => SetProperty(ref _sundayConfirmedServices, value); }
        #endregion
        public Command LoadNotificationCommand { get; }
        public Command LoadConfirmedServicesCommand { get; }
        public Command NextWeekCommand { get; }
        public Command PreviousWeekCommand { get; }
        public DashboardViewModel() : base()
        {
            // Setup title
            Title = "Dashboard";
            // Command
            LoadNotificationCommand = new Command(OnLoadNotification);
            LoadConfirmedServicesCommand = new Command(OnLoadConfirmedServices);
            NextWeekCommand = new Command(OnNextWeekButtonClicked);
            PreviousWeekCommand = new Command(OnPreviousWeekButtonClicked);

            // FromDate comes from the StartOfWeek extension with Monday as its argument, and
            // ToDate is six days later; for example, a FromDate on the 6th gives a range ending on
            // the 12th.
            FromDate = DateTime.Now.StartOfWeek(DayOfWeek.Monday);
            ToDate = FromDate.AddDays(6);

            // OnLoad
            OnLoadNotification();
            // This load starts while the notification load is still pending. The two share IsBusy,
            // so whichever finishes first clears it even if the other is still running.
            OnLoadConfirmedServices();                       
        }

        private void OnLoadNotification()
        {            
            // The task from ContinueWith is not awaited, so this method returns as soon as the
            // request has started.
            IsBusy = true;
            // ContinueWith runs whether the load succeeds or faults. IsBusy is always reset, and
            // an exception from LoadNotification is logged and shown.
            LoadNotification().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        /// <summary>
        /// Only an OK status fills the lists and labels; any other status leaves the earlier values
        /// in place, which are null before the first success.
        /// </summary>
        private async Task LoadNotification()
        {
            var result = await DashboardService.GetNotifications();
            if (result.StatusCode == HttpStatusCode.OK)
            {
                ComingDueIn48Hours = result.ComingDueIn48Hours;
                UnconfirmedServices = result.UnconfirmedServices;
                SavedServices = result.SavedServices;
                ConfirmedWithoutDateServices = result.ConfirmedWithoutDateServices;
                // Each label embeds the size of its list; for example, three unconfirmed items
                // give "Unconfirmed (Services: 3)".
                ComingDueIn48HoursLabel = $"Coming due in 48 hours (Services: {ComingDueIn48Hours.Count()})";
                UnconfirmedServicesLabel = $"Unconfirmed (Services: {UnconfirmedServices.Count()})";
                SavedServicesLabel = $"Saved but not Submitted (Services: {SavedServices.Count()})";
                ConfirmedWithoutDateServicesLabel = $"Confirmed without date (Services: {ConfirmedWithoutDateServices.Count()})";
            }
        }

        /// <summary>
        /// Declared async void so the constructor and the week commands can start it without
        /// waiting; they regain control at its first pending await.
        /// </summary>
        private async void OnLoadConfirmedServices()
        {
            IsBusy = true;            
            // Awaiting the continuation means the task always completes, even if
            // LoadConfirmedServices throws. In that case the calendar is left unchanged and the
            // fault is shown.
            await LoadConfirmedServices().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });            
        }

        private async Task LoadConfirmedServices()
        {
            // The request sends the current FromDate and ToDate. If the week changes while a
            // request is in flight, the late response is dropped, so it cannot overwrite a newer
            // week.
            var fromDate = FromDate;
            var result = await DashboardService.GetConfirmedServices(FromDate, ToDate);
            // Only FromDate is compared, because ToDate always moves with it, so a changed
            // FromDate is enough to detect a newer week.
            if (fromDate != FromDate)
                return;
            // Both header dates use year-month-day format, and the header is set only once the
            // stale-week check has passed.
            DateFilterLabel = $"{FromDate:yyyy-MM-dd} to {ToDate:yyyy-MM-dd}";

            // Fresh lists are built on every load, so a week with no results, or a response that
            // fails the status check, ends with empty columns and zero counts rather than the
            // previous week's items.
            var mondayServices = new List<ScheduleModel>();
            var tuesdayServices = new List<ScheduleModel>();
            var wednesdayServices = new List<ScheduleModel>();
            var thursdayServices = new List<ScheduleModel>();
            var fridayServices = new List<ScheduleModel>();
            var saturdayServices = new List<ScheduleModel>();
            var sundayServices = new List<ScheduleModel>();
            // Every item must carry the default status code, which is zero, before any is placed;
            // one item with another status leaves all seven lists empty. An empty result also
            // passes, since All is true for an empty sequence.
            if (result.All(x => x.StatusCode == default(HttpStatusCode)))
            {
                foreach (var service in result)
                {
                    // The confirmation's estimated date wins, and EarliestDate is used only when
                    // that is null. Placement uses the weekday alone and not the range, so an item
                    // dated on a Wednesday of another week still lands in the Wednesday column.
                    var date = service.ServiceConfirmation.EstimatedDate ?? service.EarliestDate;
                    switch ((int)date.DayOfWeek)
                    {
                        case (int)DayOfWeek.Monday:
                            mondayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Tuesday:
                            tuesdayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Wednesday:
                            wednesdayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Thursday:
                            thursdayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Friday:
                            fridayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Saturday:
                            saturdayServices.Add(service);
                            break;
                        case (int)DayOfWeek.Sunday:
                            sundayServices.Add(service);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Each label is FromDate plus that day's offset, shown as the current culture's short
            // month name and the day number after a line break. For example, a FromDate on the
            // 30th of a 31-day month gives a Saturday label with the next month's name and day 4,
            // because AddDays rolls the month over.
            MondayLabel = $"Mon \n{FromDate:MMM}-{FromDate.Day}";
            TuesdayLabel = $"Tue \n{FromDate.AddDays(1):MMM}-{FromDate.AddDays(1).Day}";
            WednesdayLabel = $"Wed \n{FromDate.AddDays(2):MMM}-{FromDate.AddDays(2).Day}";
            ThursdayLabel = $"Thu \n{FromDate.AddDays(3):MMM}-{FromDate.AddDays(3).Day}";
            FridayLabel = $"Fri \n{FromDate.AddDays(4):MMM}-{FromDate.AddDays(4).Day}";
            SaturdayLabel = $"Sat \n{FromDate.AddDays(5):MMM}-{FromDate.AddDays(5).Day}";
            SundayLabel = $"Sun \n{FromDate.AddDays(6):MMM}-{FromDate.AddDays(6).Day}";


            MondayConfirmedServices = mondayServices;
            TuesdayConfirmedServices = tuesdayServices;
            WednesdayConfirmedServices = wednesdayServices;
            ThursdayConfirmedServices = thursdayServices;
            FridayConfirmedServices = fridayServices;
            SaturdayConfirmedServices = saturdayServices;
            SundayConfirmedServices = sundayServices;

            // Counts are taken from the local lists, so each one equals the number of items just
            // assigned to the matching day property.
            MondayCount = mondayServices.Count;
            TuesdayCount = tuesdayServices.Count;
            WednesdayCount = wednesdayServices.Count;
            ThursdayCount = thursdayServices.Count;
            FridayCount = fridayServices.Count;
            SaturdayCount = saturdayServices.Count;
            SundayCount = sundayServices.Count;
        }

        /// <summary>
        /// Both ends move before the reload, so the stale-week check in LoadConfirmedServices drops
        /// any reply still pending for the old week. Notifications are not reloaded here.
        /// </summary>
        private void OnNextWeekButtonClicked(object obj)
        {
            FromDate = FromDate.AddDays(7);
            ToDate = ToDate.AddDays(7);
            OnLoadConfirmedServices();
        }

        /// <summary>
        /// Mirror of the next-week handler, stepping both ends seven days back.
        /// </summary>
        private void OnPreviousWeekButtonClicked(object obj)
        {
            FromDate = FromDate.AddDays(-7);
            ToDate = ToDate.AddDays(-7);
            OnLoadConfirmedServices();
        }
    }
}
