/*
 * Drives an order scan screen for one service. On construction it loads the order header, its
 * detail lines and a scanner configuration. Each UPC, whether typed or set by a scanner, is then
 * sent with the quantity and delete flag to the order service to add, update or remove a line.
 * After a successful change the header and details are reloaded so the page shows the server's
 * state. A submit action sends the order once lines exist or no count is needed, and IsBusy
 * brackets each long-running action while success or error beeps accompany each scan result.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Order;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Order;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Service.Interface;
using SYLEMEX.Mobile.Views;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Permissions = Xamarin.Essentials.Permissions;

namespace SYLEMEX.Mobile.ViewModels
{
    public class OrderEntryViewModel : BaseViewModel<OrderEntryPage>
    {
        private string _dateText;
        private int _serviceId;
        private string _UPCEntryText;
        private string _UPC;
        private bool _isDeleteOrderDetail;
        private bool _noCountRequired;

        private OrderHeaderResponseModel _orderHeader;
        private OrderDetailResponseModel _orderDetail;

        /// <summary>
        /// Both players are created and loaded once in the parameterless constructor from embedded
        /// resources, so each scan result only has to call Play.
        /// </summary>
        private readonly ISimpleAudioPlayer _successAudioPlayer;
        private readonly ISimpleAudioPlayer _errorAudioPlayer;

        private IOrderService OrderService => DependencyService.Get<IOrderService>();
        private IAVCaptureDeviceService AVCaptureDeviceService => DependencyService.Get<IAVCaptureDeviceService>();

        public ICommand PermissionCommand { get; set; }

        /// <summary>
        /// Starts at 1 because AddOrUpdateOrderDetail rejects any quantity below 1 before calling
        /// the service.
        /// </summary>
        private int _qty = 1;

        public OrderEntryViewModel()
        {
            var audioStreamError = GetType().Assembly.GetManifestResourceStream("SYLEMEX.Mobile." + "beep-error.mp3");
            _errorAudioPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            _errorAudioPlayer.Load(audioStreamError);

            var audioStreamSuccess = GetType().Assembly.GetManifestResourceStream("SYLEMEX.Mobile." + "beep-06.mp3");
            _successAudioPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            _successAudioPlayer.Load(audioStreamSuccess);

            PermissionCommand = new Command(async () => await RequestPermissionAsync());
        }

        /// <summary>
        /// Checks camera and flashlight permissions and prompts only for those not already granted.
        /// </summary>
        private async Task RequestPermissionAsync()
        {
            var statusCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var statusFlashlight = await Permissions.CheckStatusAsync<Permissions.Flashlight>();

            if (statusCamera != PermissionStatus.Granted)
            {
                statusCamera = await Permissions.RequestAsync<Permissions.Camera>();
            }

            if (statusFlashlight != PermissionStatus.Granted)
            {
                statusFlashlight = await Permissions.RequestAsync<Permissions.Flashlight>();
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the audio players and permission command
        /// exist before the commands are wired and loading starts; OnLoadOrderEntry is async void,
        /// so this constructor returns before the header has loaded.
        /// </summary>
        public OrderEntryViewModel(int serviceId) : this()
        {
            Title = "Inventory Scan (no Layout)";

            ServiceId = serviceId;
            AddOrUpdateOrderDetailActionCommand = new Command(AddOrUpdateOrderDetailAction);
            SubmitCommand = new Command(SubmitAction);
            CloseCommand = new Command(Close);
            // Leaving the UPC entry runs the same add-or-update path as the explicit command, so a
            // typed code is sent without pressing a button.
            UpcEntryUnfocused = new Command(AddOrUpdateOrderDetailAction);
            OnLoadOrderEntry();
        }

        public Command AddOrUpdateOrderDetailActionCommand { get; }
        public Command SubmitCommand { get; }
        public Command CloseCommand { get; }
        public Command UpcEntryUnfocused { get; }
        public string DateText { get => _dateText; set => SetProperty(ref _dateText, value); }
        public int ServiceId { get => _serviceId; set => SetProperty(ref _serviceId, value); }
        public string UPCEntryText { get => _UPCEntryText; set => SetProperty(ref _UPCEntryText, value); }
        public string UPC
        {
            get => _UPC; set
            {
                SetProperty(ref _UPC, value);
                // Setting a non-empty UPC, as a scanner binding would, sends it immediately; the
                // reset to empty in AddOrUpdateOrderDetail's finally block fails this check and so
                // does not start another send.
                if (!string.IsNullOrEmpty(value))
                {
                    AddOrUpdateOrderDetailAction();
                }
            }
        }
        public int Qty { get => _qty; set => SetProperty(ref _qty, value); }
        public bool IsDeleteOrderDetail { get => _isDeleteOrderDetail; set => SetProperty(ref _isDeleteOrderDetail, value); }
        public bool NoCountRequired { get => _noCountRequired; set => SetProperty(ref _noCountRequired, value); }
        public OrderHeaderResponseModel OrderHeader { get => _orderHeader; set => SetProperty(ref _orderHeader, value); }
        public OrderDetailResponseModel OrderDetail { get => _orderDetail; set => SetProperty(ref _orderDetail, value); }

        /// <summary>
        /// Wraps AddOrUpdateOrderDetail with IsBusy; the continuation clears IsBusy whether the
        /// task succeeded or faulted.
        /// </summary>
        public async void AddOrUpdateOrderDetailAction()
        {
            IsBusy = true;

            await AddOrUpdateOrderDetail().ContinueWith(t =>
            {
                IsBusy = false;
            });
        }

        private async void SubmitAction()
        {
            IsBusy = true;

            // After any submit outcome the continuation reloads the header and details, passes
            // load faults to ShowFault, and then clears IsBusy.
            await Submit().ContinueWith(async _ =>
            {
                await LoadJobs().ContinueWith(ShowFault);
                IsBusy = false;
            });
        }

        public async Task Submit()
        {
            try
            {
                // Refuses an order with no detail lines unless NoCountRequired is set, in which
                // case an empty order may be submitted with NoCountNeeded true.
                if (!OrderDetail.OrderDetail.Any() && !NoCountRequired)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.IncorrectBodyOrderSubmit, AlertString.Ok);
                    return;
                }
                var response = await OrderService.Submit(new OrderSubmitModel { NoCountNeeded = NoCountRequired, OrderId = OrderHeader.OrderId, PlanogramId = OrderHeader.PlanogramId, ServiceId = _serviceId });

                // Submit counts only 204 No Content as success; any other status shows the
                // service's own error message.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Success, AlertString.OrderSubmitted, AlertString.Ok);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, response.ErrorMessage, AlertString.Ok);
                }
            }
            catch (Exception e)
            {
                await Logger.LogException(e);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
        }

        private async Task AddOrUpdateOrderDetail()
        {
            try
            {
                var upc = string.Empty;

                // Typed text wins over a scanned UPC: with UPCEntryText "123" and UPC "456", "123"
                // is sent.
                if (!string.IsNullOrEmpty(UPCEntryText))
                {
                    upc = UPCEntryText;
                }
                else if (!string.IsNullOrEmpty(UPC))
                {
                    upc = UPC;
                }

                if (string.IsNullOrEmpty(upc))
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.UPCRequired, AlertString.Ok);
                    return;
                }

                if (Qty < 1)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.QtyMustBeAtLeast1, AlertString.Ok);
                    return;
                }

                // IsDelete lets the same call remove a line instead of adding or updating it; the
                // header's order id is cast to int for the request.
                var response = await OrderService.AddOrUpdate(new OrderModel
                {
                    ServiceId = ServiceId,
                    IsDelete = IsDeleteOrderDetail,
                    PlanogramId = OrderHeader.PlanogramId,
                    OrderId = (int)OrderHeader.OrderId,
                    Quantity = Qty,
                    Upc = upc
                });

                // On 200 OK the success beep plays and the header and details are reloaded before
                // a three-second toast; any other status plays the error beep and toasts the
                // service's message.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    _successAudioPlayer.Play();
                    await LoadJobs();
                    await Application.Current.MainPage.DisplayToastAsync(AlertString.Success, 3000);
                }
                else
                {
                    _errorAudioPlayer.Play();
                    await Application.Current.MainPage.DisplayToastAsync(response.ErrorMessage, 3000);
                }
            }
            catch (Exception e)
            {
                await Logger.LogException(e);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
            finally
            {
                // Both inputs are cleared after every attempt, whether it succeeded, was rejected
                // or threw, so the next scan starts empty; the guards skip the setters when a
                // field is already empty.
                if (!string.IsNullOrEmpty(UPC))
                {
                    UPC = string.Empty;
                }

                if (!string.IsNullOrEmpty(UPCEntryText))
                {
                    UPCEntryText = string.Empty;
                }

                // On iOS the camera settings are restored through the platform service after each
                // attempt.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    AVCaptureDeviceService.RestoreCameraSettings();
                }
            }
        }

        /// <summary>
        /// Pops this page from the main page's navigation stack without animation.
        /// </summary>
        private async void Close()
        {
            await Application.Current.MainPage.Navigation.PopAsync(false);
        }

        private async void OnLoadOrderEntry()
        {
            IsBusy = true;

            // Once loading ends, IsBusy is cleared and any fault from LoadData is passed to
            // ShowFault.
            await LoadData().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task LoadScannerConfig()
        {
            var response = await OrderService.GetScannerConfig();

            // A null or non-OK response leaves any previously stored scanner config untouched.
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                var config = new Models.Common.ScanningConfigWithEnum
                {
                    DelayBetweenContinuousScans = response.Config.DelayBetweenContinuousScans,
                    UseFrontCameraIfAvailable = response.Config.UseFrontCameraIfAvailable,
                    PossibleFormatsEnum = response.Config.PossibleFormats.Select(x => (ZXing.BarcodeFormat)x).ToList()
                };
                // Each numeric format from the service has been cast to ZXing.BarcodeFormat, and
                // the whole config is stored as JSON under the key "ScannerConfig".
                await SecureStorage.SetAsync("ScannerConfig", JsonConvert.SerializeObject(config));
            }
        }

        private async Task LoadData()
        {
            // Jobs load first, and an exception in LoadJobs stops the scanner config from loading
            // because the task faults before the second call.
            await LoadJobs();
            await LoadScannerConfig();
        }

        private async Task LoadJobs()
        {
            // A null header leaves DateText and OrderDetail as they were; otherwise DateText shows
            // the earliest and latest dates as "yyyy-MM-dd to yyyy-MM-dd" and the details are
            // fetched for the header's order.
            OrderHeader = await OrderService.GetHeader(ServiceId);

            if (OrderHeader != null)
            {
                DateText = OrderHeader.EarliestDate.ToString("yyyy-MM-dd") + " to " + OrderHeader.LatestDate.ToString("yyyy-MM-dd");

                OrderDetail = await OrderService.GetDetail(OrderHeader.OrderId);
            }
        }
    }
}
