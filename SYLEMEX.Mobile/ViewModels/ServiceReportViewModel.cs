/*
 * Runs the service report screen for one schedule. On construction it fetches the report by the
 * schedule's ServiceId. When the fetch finishes it fills the time pickers, the selected times, the
 * billable hours, the photo lists and the visibility flags from that report. The user then edits
 * times and comments, attaches or removes photos by upload type, and saves, submits or unsubmits
 * the report; each of those three pops the page on success. Times are 12-hour strings in the
 * pickers and decimal hours on the report, so conversions run in both directions. Each setup
 * method defined here returns early when no report was loaded.
 */
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Views;
using SYLEMEX.Mobile.Helpers;
using SYLEMEX.Mobile.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SMPMedia = Plugin.Media;
using SYLEMEX.Mobile.Services.Interface;
using System.Net;


namespace SYLEMEX.Mobile.ViewModels
{
    /// <summary>
    /// Binds to ServiceReportPage. Only the constructor that takes a Schedule wires the commands
    /// and starts loading.
    /// </summary>
    public class ServiceReportViewModel : BaseViewModel<ServiceReportPage>
    {
        #region private readonly objects and fields
        /// <summary>
        /// Backing list of picker entries. InitTimeList assigns this same instance to both TimeIn
        /// and TimeOut, so it is cleared and refilled in place rather than replaced.
        /// </summary>
        private readonly List<string> _times;
        private Schedule _schedule;
        private List<ImageViewModel> _deficiencyForm;
        private List<ImageViewModel> _signOffOrder;
        private List<ImageViewModel> _images;
        private Models.ApiResponses.Service.ServiceReport _serviceReport;
        private List<string> _timeIn;
        private List<string> _timeOut;
        private string _submitOrUnSubmit;
        private string _selectedTimeIn;
        private string _selectedTimeOut;
        /// <summary>
        /// Shown billable hours. CalculateBillable sets it from the stored times, and
        /// CalculateInProcessBillable sets it whenever a selected time changes.
        /// </summary>
        private decimal? _billable;
        /// <summary>
        /// Resolved from DependencyService on every access instead of being held in a field.
        /// </summary>
        private IServiceReportService ServiceReportService { get => DependencyService.Get<IServiceReportService>(); }
        private bool _isSubmitVisible;
        private bool _isSubmitOrUnSubmitVisible;
        private bool _isVisibleSignOffOrder;
        private bool _isVisibleDeficiencyForm;
        private int _photoCount;
        private ExpandState _photoExpanderState;
        private bool _isVisibleOrderRequired;
        private string _orderRequiredText;
        #endregion
        #region constructors
        /// <summary>
        /// LoadServiceReport is async void, so the constructor returns before the report arrives.
        /// Bound properties such as ServiceReport, TimeIn and Images stay null until its
        /// continuation runs.
        /// </summary>
        public ServiceReportViewModel(Schedule schedule)
        {
            Title = "Service Report";
            _times = new List<string>();
            Schedule = schedule;
            SubmitCommand = new Command(SubmitOrUnSubmitReport);
            SaveCommand = new Command(Save);
            CloseCommand = new Command(Close);
            TakePictureCommand = new Command(TakePicture);
            UploadCommand = new Command(UploadPicture);
            RemovePictureCommand = new Command(RemovePicture);
            CommentIconClicked = new Command<int>(OnCommentIconClicked);
            PhotoExpanderState = ExpandState.Collapsed;

            LoadServiceReport();
        }

        /// <summary>
        /// Leaves the schedule, the commands and the report unset, and starts no load.
        /// </summary>
        public ServiceReportViewModel()
        {
        }
        #endregion
        #region commands
        public Command SubmitCommand { get; }
        public Command SaveCommand { get; }
        public Command CloseCommand { get; }
        public Command TakePictureCommand { get; }
        public Command UploadCommand { get; }
        public Command CommentIconClicked { get; }
        public Command RemovePictureCommand { get; }
        #endregion
        #region properties
        public Schedule Schedule
        {
            get => _schedule;
            set => SetProperty(ref _schedule, value);
        }

        public List<ImageViewModel> DeficiencyForm
        {
            get => _deficiencyForm;
            set => SetProperty(ref _deficiencyForm, value);
        }
        public List<ImageViewModel> SignOffOrder
        {
            get => _signOffOrder;
            set => SetProperty(ref _signOffOrder, value);
        }
        public List<ImageViewModel> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        public Models.ApiResponses.Service.ServiceReport ServiceReport
        {
            get => _serviceReport;
            set => SetProperty(ref _serviceReport, value);
        }
        public List<string> TimeIn
        {
            get => _timeIn;
            set => SetProperty(ref _timeIn, value);
        }

        public List<string> TimeOut
        {
            get => _timeOut;
            set => SetProperty(ref _timeOut, value);
        }

        public string SubmitOrUnSubmit
        {
            get => _submitOrUnSubmit;
            set => SetProperty(ref _submitOrUnSubmit, value);
        }

        public string SelectedTimeIn
        {
            get => _selectedTimeIn;
            // Every assignment recomputes billable hours, even when the value is unchanged. When
            // InitTimes restores both stored times, this also writes the report's BillableHours.
            set {

                SetProperty(ref _selectedTimeIn, value);
                CalculateInProcessBillable();
            }
        }

        public string SelectedTimeOut
        {
            get => _selectedTimeOut;
            set {
                SetProperty(ref _selectedTimeOut, value);
                CalculateInProcessBillable();
            }
        }
        public decimal? Billable
        {
            get => _billable;
            set => SetProperty(ref _billable, value);
        }

        public bool IsSubmitVisible
        {
            get => _isSubmitVisible;
            set => SetProperty(ref _isSubmitVisible, value);
        }

        public bool IsSubmitOrUnSubmitVisible { get => _isSubmitOrUnSubmitVisible; set => SetProperty(ref _isSubmitOrUnSubmitVisible, value); }
        public bool IsVisibleSignOffOrder { get => _isVisibleSignOffOrder; set => SetProperty(ref _isVisibleSignOffOrder, value); }
        public bool IsVisibleDeficiencyForm { get => _isVisibleDeficiencyForm; set => SetProperty(ref _isVisibleDeficiencyForm, value); }
        public int PhotoCount { get => _photoCount; set => SetProperty(ref _photoCount, value); }

        public ExpandState PhotoExpanderState { get => _photoExpanderState; set => SetProperty(ref _photoExpanderState, value); }

        public bool IsVisibleOrderRequired { get => _isVisibleOrderRequired; set => SetProperty(ref _isVisibleOrderRequired, value); }

        public string OrderRequiredText { get => _orderRequiredText; set => SetProperty(ref _orderRequiredText, value); }

        #endregion
        #region private methods
        /// <summary>
        /// ContinueWith runs whether or not the fetch faulted, so the setup steps below always
        /// execute. They rely on their own null-report guards when nothing was loaded.
        /// </summary>
        private async void LoadServiceReport()
        {
            IsBusy = true;
            // The setup steps set bound properties, so they run on the main thread.
            await OnLoadServiceReport().ContinueWith(t =>
            {
                ShowFault(t);
                // The order matters. InitTimeList must come before InitTimes, which searches
                // TimeIn. SubmitOrUnSubmitButton must come before IsVisibleUnSubmitButton, which
                // reads the label it sets. CalculateBillable runs after InitTimes, so when both
                // stored times exist, its value replaces the Billable computed by the selection
                // setters.
                InitTimeList();
                InitTimes();
                SubmitOrUnSubmitButton();
                IsVisibleUnSubmitButton();
                CalculateBillable();
                SetCompleteDate();
                SetPhotos();
                IsVisibleSignOffOrderAndDeficiencyForm();
                SetOrderRequired();
                SetPhotoCount();
                IsBusy = false;

            }, TaskScheduler.FromCurrentSynchronizationContext());

        }

        /// <summary>
        /// Sorts image paths into three lists by substring. A path containing "SOF_" is a sign-off
        /// order, one containing "DF_" is a deficiency form, and any other path is a general photo.
        /// With no argument it uses the report's own list; after an upload or delete the server's
        /// returned paths are passed in. Example: ["a.jpg", "SOF_1.jpg", "DF_2.jpg"] gives one
        /// entry in each list.
        /// </summary>
        private void SetPhotos(IEnumerable<string> photos = null)
        {
            if (ServiceReport == null)
            {
                return;
            }
            if (photos == null)
            {
                Images = ServiceReport.Images?.Where(x => !x.Contains("DF_") && !x.Contains("SOF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
                SignOffOrder = ServiceReport.Images?.Where(x => x.Contains("SOF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
                DeficiencyForm = ServiceReport.Images?.Where(x => x.Contains("DF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
            }
            else
            {
                Images = photos?.Where(x => !x.Contains("DF_") && !x.Contains("SOF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
                SignOffOrder = photos?.Where(x => x.Contains("SOF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
                DeficiencyForm = photos?.Where(x => x.Contains("DF_")).Select(x => new ImageViewModel { Url = x })?.ToList();
            }

            // A null list compares as false, so a missing or empty list clears its flag.
            // EnsureIsSubmitEnabled reads these three flags when it checks required uploads.
            ServiceReport.PhotosUploaded = Images?.Count > 0;
            ServiceReport.SignoffUploaded = SignOffOrder?.Count > 0;
            ServiceReport.DeficiencyFormUploaded = DeficiencyForm?.Count > 0;
            SetPhotoCount();

        }


        /// <summary>
        /// The NoContent test must come before the greater-than-OK test. 204 is above 200, so it
        /// would otherwise fall into the general error branch with the report left non-null.
        /// </summary>
        private async Task OnLoadServiceReport()
        {
            ServiceReport = await ServiceReportService.GetServiceReport(Schedule.ServiceId);
            if (ServiceReport.StatusCode == HttpStatusCode.NoContent)
            {
                // Nulling the report makes every later setup step return early.
                ServiceReport = null;
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.CannotEnterServiceReport, Resources.AlertString.Ok);
                // Close is async void, so the pop is started but not awaited before this method
                // returns.
                Close();
                return;
            }
            // Compares the enum's numeric codes, so any status above 200 pops the page. The report
            // object is kept in that case, so the setup steps still run against it.
            if (ServiceReport.StatusCode > HttpStatusCode.OK)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.ServiceReportFetchError, Resources.AlertString.Ok);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
        }

        /// <summary>
        /// Checks only when both times are chosen. A missing time passes here and is caught by
        /// EnsureIsSubmitEnabled on submit. Both strings parse as times on the same day, so a
        /// time-out equal to or earlier than time-in is rejected; for example, "09:00 AM" to "09:00
        /// AM" returns false. The alert is not awaited.
        /// </summary>
        private bool ValidateTimeInTimeOutInterval()
        {
            if (SelectedTimeIn != null && SelectedTimeOut != null)
            {
                DateTime timeIn = DateTime.Parse(ConvertTime12To24(SelectedTimeIn));
                DateTime timeOut = DateTime.Parse(ConvertTime12To24(SelectedTimeOut));
                if (DateTime.Compare(timeIn, timeOut) >= 0)
                {
                    _ = Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.InvalidTimeInTimeOutRangeError, Resources.AlertString.Ok);
                    return false;
                }
            }
            return true;
        }

        private async void Close() => await Application.Current.MainPage.Navigation.PopAsync(false);

        /// <summary>
        /// Writes the selections as decimal hours, with 0 for an unchosen time. For example, "01:30
        /// PM" becomes "13:30" and then 13.5. Only a successful save pops the page; on failure the
        /// user stays to retry.
        /// </summary>
        private async void Save()
        {
            if (!ValidateTimeInTimeOutInterval())
            {
                return;
            }
            ServiceReport.TimeIn = SelectedTimeIn == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeIn));
            ServiceReport.TimeOut = SelectedTimeOut == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeOut));
            var result = await ServiceReportService.Save(ServiceReport);
            if (result)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.ServiceReportSavedSuccessfully, Resources.AlertString.Ok);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.ServiceReportDoesNotSaved, Resources.AlertString.Ok);
            }

        }

        private async void OnCommentIconClicked(int detailId)
        {
            var popup = new Views.Popup.CommentEntryPopUp();

            // An unknown id or a detail with comments disabled returns without showing the popup.
            // Otherwise the popup's view model gets the detail and its current comment text.
            var reportDetail = ServiceReport.Details.FirstOrDefault(d => d.ReportDetailID == detailId);

            if (reportDetail == null || !reportDetail.AllowComments)
            {
                return;
            }
            popup.BindingContext = new ViewModels.Popup.CommentEntryPopup() { ReportDetail = reportDetail, Comment = reportDetail?.Comments };
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Branches on the loaded IsSubmitted value, the same value SubmitOrUnSubmitButton used for
        /// the button label.
        /// </summary>
        private async void SubmitOrUnSubmitReport()
        {
            if (ServiceReport.IsSubmitted)
            {
                await UnSubmit();
            }
            else
            {
                await Submit();
            }
        }

        private async Task Submit()
        {
            if (!ValidateTimeInTimeOutInterval())
            {
                return;
            }
            // The times are written before the completeness check, so the submitted report carries
            // the current selections. A blocked submit still leaves them set on the in-memory
            // report.
            ServiceReport.TimeIn = SelectedTimeIn == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeIn));
            ServiceReport.TimeOut = SelectedTimeOut == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeOut));

            // An empty string means every check passed. Non-empty text is a numbered list of
            // problems, shown as a single alert.
            var submitError = EnsureIsSubmitEnabled();
            if (!string.IsNullOrEmpty(submitError))
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, submitError, Resources.AlertString.Ok);
                return;
            }

            var result = await ServiceReportService.Submit(ServiceReport);
            if (result)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.ServiceReportSubmittedSuccessfully, Resources.AlertString.Ok);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.ServiceReportDoesNotSubmitted, Resources.AlertString.Ok);
            }
        }

        private async Task UnSubmit()
        {
            // Sends only the ServiceId. On success the page is popped; on failure it stays open.
            var result = await ServiceReportService.UnSubmit(ServiceReport.ServiceId);
            if (result)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.ServiceReportUnSubmittedSuccessfully, Resources.AlertString.Ok);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.ServiceReportDoesNotUnSubmitted, Resources.AlertString.Ok);
            }
        }
        private async void RemovePicture(object photoPath)
        {
            // The cancel and destruction buttons are empty strings, and only the Yes choice
            // proceeds to the delete.
            var choice = await Application.Current.MainPage.DisplayActionSheet(Resources.AlertString.DeleteFile, "", "", Resources.AlertString.Yes, Resources.AlertString.No);
            if (choice == Resources.AlertString.Yes)
            {

                // The command parameter is the photo path; a parameter that is not a string gives
                // a null Path.
                var result = await ServiceReportService.DeletePhoto(new Models.ApiRequests.ServiceReport.PhotoRequestModel()
                {
                    Path = photoPath as string,
                    ServiceId = ServiceReport.ServiceId
                });
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // The server's remaining paths rebuild all three lists. SetPhotos also
                    // refreshes the uploaded flags and PhotoCount.
                    SetPhotos(result.FilePaths);
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.FileDeleted, Resources.AlertString.Ok);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.FileDeleteError, Resources.AlertString.Ok);
                }
            }
        }

        /// <summary>
        /// The command parameter names a FileUploadType. If it does not parse, fileType keeps the
        /// enum's default value and the upload still goes ahead. Up to 100 photos are picked at
        /// medium size.
        /// </summary>
        private async void UploadPicture(object type)
        {
            try
            {
                IsBusy = true;
                if (!SMPMedia.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.PhotosNotSupported, Resources.AlertString.PermissionDenied, Resources.AlertString.Ok);
                    return;
                }

                var mediaFiles = await SMPMedia.CrossMedia.Current.PickPhotosAsync(new SMPMedia.Abstractions.PickMediaOptions()
                {
                    PhotoSize = SMPMedia.Abstractions.PhotoSize.Medium,
                }, new SMPMedia.Abstractions.MultiPickerOptions() { MaximumImagesCount = 100 });


                if (mediaFiles == null || mediaFiles.Count == 0)
                {
                    return;
                }

                Enum.TryParse<FileUploadType>(type as string, out var fileType);
                // Select is deferred, so each file's stream is opened and its Ticks-based name is
                // built only when the sequence is enumerated.
                var imageUploadRequests = mediaFiles.Select(file => new ImageUploadModel()
                {
                    Image = file.GetStream(),
                    Name = $"SYLEMEX.{App.User.FirstName}.{DateTime.Now.Ticks}.jpg",
                });


                var result = await ServiceReportService.UploadPhotos(ServiceReport.ServiceId, imageUploadRequests, fileType);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    SetPhotos(result.FilePaths);
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.FileUploadSuccess, Resources.AlertString.Ok);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.FileUploadError, Resources.AlertString.Ok);

                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while picking, is logged and shown with the no-data
                // alert. The finally block clears IsBusy on every path, including the early
                // returns.
                await Logger.LogException(ex, null);
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.NoData, Resources.AlertString.NoDataAvailable, Resources.AlertString.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void TakePicture(object type)
        {
            try
            {
                IsBusy = true;
                // The media plugin is initialized before its camera flags are read.
                await SMPMedia.CrossMedia.Current.Initialize();

                if (!SMPMedia.CrossMedia.Current.IsCameraAvailable || !SMPMedia.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.NoCamera, Resources.AlertString.NoCameraAvailable, Resources.AlertString.Ok);
                    return;
                }
                // The same name is used for the file stored on the device and for the uploaded
                // copy.
                var imageName = $"SYLEMEX.{App.User.FirstName}.{DateTime.Now.Ticks}.jpg";
                SMPMedia.Abstractions.MediaFile file = await SMPMedia.CrossMedia.Current.TakePhotoAsync(new SMPMedia.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "SYLEMEX",
                    Name = imageName
                });


                Enum.TryParse<FileUploadType>(type as string, out var fileType);
                // A null file means no photo was taken, so nothing is uploaded.
                if (file == null)
                {
                    return;
                }
                var imageResult = await ServiceReportService.UploadPhotos(ServiceReport.ServiceId, new List<ImageUploadModel> { new ImageUploadModel {
                Image = file.GetStream(),
                Name = imageName
                } }, fileType);
                if (imageResult.StatusCode == HttpStatusCode.OK)
                {
                    SetPhotos(imageResult.FilePaths);
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Success, Resources.AlertString.ImageUploaded, Resources.AlertString.Ok);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Resources.AlertString.Error, Resources.AlertString.ImageUploadFailed, Resources.AlertString.Ok);

                }
            }
            catch (Exception ex)
            {
                await Logger.LogException(ex, null);
                // Every exception here, whatever its cause, is reported with the no-camera alert.
                await Application.Current.MainPage.DisplayAlert(Resources.AlertString.NoCamera, Resources.AlertString.NoCameraAvailable, Resources.AlertString.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Counts only general photos; sign-off and deficiency images are excluded from PhotoCount.
        /// </summary>
        private void SetPhotoCount()
        {
            if (ServiceReport == null)
            {
                return;
            }
            PhotoCount = Images?.Count() ?? 0;
        }
        /// <summary>
        /// The sign-off and deficiency sections are shown only when the report requires them.
        /// </summary>
        private void IsVisibleSignOffOrderAndDeficiencyForm()
        {
            if (ServiceReport == null)
            {
                return;
            }
            IsVisibleDeficiencyForm = ServiceReport.DeficiencyFormRequired;
            IsVisibleSignOffOrder = ServiceReport.SignoffRequired;

        }

        private void SetOrderRequired()
        {
            if (ServiceReport == null)
            {
                return;
            }
            IsVisibleOrderRequired = ServiceReport.TotalOrders > 0;
            // Example: SubmittedOrders 2 and TotalOrders 5 give "Submitted 2 out of 5 required
            // orders / scans." The banner is hidden when TotalOrders is 0.
            OrderRequiredText = $"Submitted {ServiceReport.SubmittedOrders} out of {ServiceReport.TotalOrders} required orders / scans.";
        }
        private void IsVisibleUnSubmitButton()
        {
            if (ServiceReport == null)
            {
                return;
            }
            // The button shows whenever it reads Submit. When it reads UnSubmit it shows only for
            // the Admin or AccountManager roles. The "UnSubmit" literal must match the one set in
            // SubmitOrUnSubmitButton.
            IsSubmitOrUnSubmitVisible = SubmitOrUnSubmit != "UnSubmit" || RoleHelper.IsInRole(new string[] { "Admin", "AccountManager" });
        }

        private void SubmitOrUnSubmitButton()
        {
            if (ServiceReport == null)
            {
                return;
            }
            SubmitOrUnSubmit = ServiceReport.IsSubmitted ? "UnSubmit" : "Submit";
        }

        /// <summary>
        /// Returns null when there is no report or it is already submitted, and an empty string
        /// when all checks pass. Otherwise it returns one numbered line per failed check, numbered
        /// in check order. Example: 3 of 5 orders and no time-out give "1. {OrdersIncorrect}" and
        /// "2. {TimeInOutMust}". Each failed check clears IsSubmitVisible.
        /// </summary>
        private string EnsureIsSubmitEnabled()
        {
            var errorItems = new StringBuilder();
            int counter = 0;
            if (ServiceReport == null)
            {
                return null;
            }
            if (ServiceReport.IsSubmitted)
            {
                IsSubmitVisible = false;
                return null;
            }
            if (ServiceReport.TotalOrders > ServiceReport.SubmittedOrders)
            {
                IsSubmitVisible = false;
                errorItems.AppendLine($"{++counter}. {AlertString.OrdersIncorrect}");
            }

            if (ServiceReport.Details != null && ServiceReport.Details.Any())
            {
                foreach (var item in ServiceReport.Details)
                {
                    // Only details of type "Text Answer" are checked, and the loop stops at the
                    // first blank one, so at most one unanswered-question line is added.
                    if (item.DataType == "Text Answer" && string.IsNullOrEmpty(item.Answer))
                    {
                        IsSubmitVisible = false;
                        errorItems.AppendLine($"{++counter}. {AlertString.UnansweredQuestion}");
                        break;
                    }
                }
            }

            if (SelectedTimeIn == null || SelectedTimeOut == null)
            {

                errorItems.AppendLine($"{++counter}. {AlertString.TimeInOutMust}");
                IsSubmitVisible = false;
            }

            // The uploaded flags checked here and below are the ones SetPhotos set from the
            // current image lists.
            if (ServiceReport.PhotosRequired && !ServiceReport.PhotosUploaded)
            {
                errorItems.AppendLine($"{++counter}. {AlertString.PhotosRequired}");
                IsSubmitVisible = false;
            }
            
           
            if (ServiceReport.SignoffRequired && !ServiceReport.SignoffUploaded)
            {
                errorItems.AppendLine($"{++counter}. {AlertString.SignoffRequired}");
                IsSubmitVisible = false;

            }

            if (ServiceReport.DeficiencyFormRequired && !ServiceReport.DeficiencyFormUploaded)
            {
                errorItems.AppendLine($"{++counter}. {AlertString.DeficiencyFormRequired}");
                IsSubmitVisible = false;

            }


            return errorItems.ToString();
        }

        /// <summary>
        /// Runs only when both selections are non-empty. Example: "08:00 AM" to "10:30 AM" gives 8
        /// and 10.5, so 2.5 hours. A negative difference, as in "02:00 PM" to "01:00 PM", is stored
        /// as 0, while a zero difference is kept. The result goes to both Billable and the report's
        /// BillableHours.
        /// </summary>
        private void CalculateInProcessBillable()
        {
            if (string.IsNullOrEmpty(SelectedTimeIn) || string.IsNullOrEmpty(SelectedTimeOut))
            {
                return;
            }
            var timeIn = SelectedTimeIn == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeIn));
            var timeOut = SelectedTimeOut == null ? 0 : TimeStringToFloat(ConvertTime12To24(SelectedTimeOut));
            var billableHours = timeOut - timeIn;
            if (billableHours < 0)
            {
                Billable = 0;
                ServiceReport.BillableHours = Billable;
                return;
            }
            Billable = billableHours;
            ServiceReport.BillableHours = Billable;
        }

        /// <summary>
        /// Keeps an existing completion date. It fills in the current time only when none is set,
        /// and only on the in-memory report.
        /// </summary>
        private void SetCompleteDate()
        {
            if (ServiceReport == null || ServiceReport.CompletedDate != null)
            {
                return;
            }
            ServiceReport.CompletedDate = DateTime.Now;
        }

        /// <summary>
        /// Subtracts the stored decimal hours without clamping; for example, 8.25 and 12.5 give
        /// 4.25. If either is null, Billable is left unchanged.
        /// </summary>
        private void CalculateBillable()
        {
            if (ServiceReport == null)
            {
                return;
            }
            if (ServiceReport.TimeIn != null && ServiceReport.TimeOut != null)
            {
                Billable = ServiceReport.TimeOut - ServiceReport.TimeIn;
            }
        }

        private void InitTimes()
        {
            if (ServiceReport == null)
            {
                return;
            }
            // A stored 0, like null, means no time was chosen, so the picker selection stays null.
            // Example: 8.25 converts to "08:15" and selects the entry whose 24-hour form is
            // "08:15".
            if (ServiceReport.TimeIn != null && ServiceReport.TimeIn.Value != 0)
            {
                string serviceReportTimeIn = ConvertFloatToTime(ServiceReport.TimeIn.Value);
                // The second comparison drops the leading zero of the stored "08:15" form. It
                // matches entries whose 24-hour form has no leading zero. When a stored time is
                // not on the quarter-hour grid, no entry matches and the selection becomes null.
                SelectedTimeIn = TimeIn.FirstOrDefault(t => String.Compare(ConvertTime12To24(t), serviceReportTimeIn) == 0 || String.Compare(ConvertTime12To24(t), serviceReportTimeIn.TrimStart('0')) == 0);
            }

            // Uses the same matching rule as TimeIn, applied to the time-out picker.
            if (ServiceReport.TimeOut != null && ServiceReport.TimeOut.Value != 0)
            {
                string serviceReportTimeOut = ConvertFloatToTime(ServiceReport.TimeOut.Value);
                SelectedTimeOut = TimeOut.FirstOrDefault(t => string.Compare(ConvertTime12To24(t), serviceReportTimeOut) == 0 || string.Compare(ConvertTime12To24(t), serviceReportTimeOut.TrimStart('0')) == 0);
            }


        }

        /// <summary>
        /// Builds 15-minute entries from 360 minutes (6:00 AM) up to, but not including, 1440. That
        /// is (1440 − 360) / 15 = 72 entries, the last at 23:45.
        /// </summary>
        private void InitTimeList()
        {
            if (ServiceReport == null)
            {
                return;
            }
            try
            {
                // Clearing first keeps a repeated load from appending a second copy of the
                // entries.
                _times.RemoveRange(0, _times.Count);
                int counter = 360;
                string[] amPmSuffixes = new string[] { " AM", " PM" };
                var index = 0;
                while (counter < 1440)
                {
                    // Trace: counter 780 gives hourPart 13, minute 0 and clockHour 1, with suffix
                    // index floor(13/12) = 1, so PM. Counter 720 gives clockHour 0, which becomes
                    // 12, with index 1, so noon is labelled PM.
                    var hourPart = Math.Floor(counter / 60M);
                    var minutePart = counter % 60;
                    var clockHour = hourPart % 12M;
                    if (clockHour == 0) clockHour = 12;
                    var hourPartString = (clockHour).ToString(System.Globalization.CultureInfo.InvariantCulture).GetLast(2);
                    var minutesPartString = ("0" + minutePart).GetLast(2);
                    var amPm = amPmSuffixes[(int)Math.Floor(hourPart / 12M)];
                    var result = $"{hourPartString}:{minutesPartString}{amPm}";
                    if (result.Length < 5)
                    {
                        result = $"0{result}";
                    }
                    counter += 15;
                    _times.Add(result);
                    index++;
                }
                // Both pickers share one list instance.
                TimeIn = _times;
                TimeOut = _times;
            }
            catch (Exception ex)
            {
                // The log call is not awaited here.
                Logger.LogException(ex, null);
            }


        }

        /// <summary>
        /// Turns decimal hours into "HH:mm" and keeps a leading minus for negatives. Examples: 8.25
        /// gives "08:15", 13.5 gives "13:30" and −1.5 gives "−01:30". Null gives an empty string.
        /// </summary>
        private string ConvertFloatToTime(decimal? number)
        {
            if (number == null)
            {
                return string.Empty;
            }
            int sign = number >= 0 ? 1 : -1;
            number = number * sign;
            var hour = Math.Floor(number.Value);
            var min = number - hour;
            // The last digit of this constant rounds up, so it sits slightly above 1/60. The
            // fraction is rounded to a whole number of minutes, and intervalMin × 60 then lands at
            // or just above that count, so Math.Floor keeps the full minute.
            var minuteInterval = 0.0166666666666666666666666667M;
            var intervalMin = minuteInterval * Math.Round(min.Value / minuteInterval);
            var minTimeString = $"{Math.Floor(intervalMin * 60M)}";
            if (minTimeString.Length < 2)
            {
                minTimeString = $"0{minTimeString}";
            }

            var hourText = hour.ToString();
            // Hours below 10 get a leading zero; for example, 8 becomes "08".
            if (hour < 10)
            {
                hourText = $"0{hour}";
            }
            return $"{(sign == 1 ? "" : "-")}{hourText}:{minTimeString}";
        }

        /// <summary>
        /// Converts a picker entry such as "hh:mm AM" to a 24-hour "H:mm" string. Examples: "12:15
        /// AM" gives "00:15", "12:30 PM" gives "12:30" and "01:45 PM" gives "13:45". AM hours other
        /// than 12 keep their text as shown. The input must contain a space followed by AM or PM,
        /// or indexing parts[1] throws.
        /// </summary>
        private string ConvertTime12To24(string time12h)
        {
            string[] parts = time12h.Split(' ');
            string[] hourAndMinute = parts[0].Split(':');
            if (hourAndMinute[0] == "12")
            {
                hourAndMinute[0] = "00";
            }
            if (parts[1] == "PM")
            {
                hourAndMinute[0] = (int.Parse(hourAndMinute[0]) + 12).ToString();
            }

            return hourAndMinute[0] + ":" + hourAndMinute[1];
        }

        private string ConvertTimeToString(decimal number)
        {
            try
            {
                int sign = number >= 0 ? 1 : -1;
                number = number * sign;
                var hour = Math.Floor(number);
                var min = number - hour;
                var intervalMin = Math.Ceiling(0.0166666666666666666666666667M) * Math.Round(min / Math.Ceiling(0.0166666666666666666666666667M), 0);
                var minTimeString = $"{Math.Floor(intervalMin * 60)}";
                if (minTimeString.Length < 2)
                {
                    minTimeString = $"0{minTimeString}";
                }

                var hourText = hour.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (hour < 10)
                {
                    hourText = $"0{hour}";
                }
                return $"{(sign == 1 ? "" : "-")}{hourText}:{minTimeString}";
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, null);
                return null;
            }

        }

        /// <summary>
        /// Callers pass the output of ConvertTime12To24, which has no space, so the whole string is
        /// split on ':'. Example: "13:45" gives 13 + 45/60 = 13.75. A string with no minute part
        /// counts as 0 minutes.
        /// </summary>
        private decimal TimeStringToFloat(string time)
        {
            var lastIndex = time.LastIndexOf(' ');
            string timeText = time;
            if (lastIndex > -1)
            {
                timeText = time.Substring(0, (time.Length - lastIndex) + 1);
            }
            string[] timeParts = timeText.Split(':');
            var hour = int.Parse(timeParts[0]);
            var minute = timeParts.Length > 1 ? int.Parse(timeParts[1]) : 0;
            return hour + (minute / 60M);
        }


        #endregion
    }
}
