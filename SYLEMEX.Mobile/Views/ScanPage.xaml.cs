/*
 * A popup scanner page shows a ZXing camera view and writes the text of each decoded barcode into
 * a Label owned by the caller. A mode caption shows whether the caller asked for delete or add
 * mode. Each time the page appears, it reads scanner settings from SecureStorage and rebuilds the
 * scanning options. The flash is switched per platform and turned off when the page closes or
 * disappears.
 */
using SYLEMEX.Mobile.Models.Common;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace SYLEMEX.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The caller's label. Each scan overwrites its Text on the main thread, so the caller
        /// reads the last scanned code from it.
        /// </summary>
        readonly Label _upc;
        /// <summary>
        /// Set once by the caller and only used to choose the mode caption's text and colour.
        /// </summary>
        readonly bool _isDeleteChecked;
        /// <summary>
        /// Tracks the torch state for the iOS path only. The Android toggle never updates it.
        /// </summary>
        bool _isFlashEnabled;
        /// <summary>
        /// Set by the first scan and cleared on disappearing. The timer callback reads it to decide
        /// whether to keep repeating.
        /// </summary>
        bool _isAutoFocusTimerRunning;

        public ScanPage(Label upc, bool isDeleteChecked)
        {
            InitializeComponent();
            _upc = upc;
            _isDeleteChecked = isDeleteChecked;
            InitScanEnv();
        }
        void InitScanEnv()
        {
            ModeLabel.Text = _isDeleteChecked ? "Delete mode" : "Add mode";
            ModeLabel.TextColor = _isDeleteChecked ? Color.Red : Color.Green;
        }
        protected async override void OnAppearing()
        {
            string value = await SecureStorage.GetAsync("ScannerConfig");
            // When config is null, the null-conditional fallbacks below apply: the back camera and
            // the listed UPC, EAN and Code 39/93/128 formats.
            var config = JsonConvert.DeserializeObject<ScanningConfigWithEnum>(value ?? string.Empty);
            // These four settings accept the literal "null" for an unset option. Any other value
            // goes to Convert.ToBoolean, which accepts "True" or "False" in any case.
            string tryHarder = await SecureStorage.GetAsync("TryHarder");
            string pureBarcode = await SecureStorage.GetAsync("PureBarcode");
            string useCode39ExtendedMode = await SecureStorage.GetAsync("UseCode39ExtendedMode");
            string assumeGs1 = await SecureStorage.GetAsync("AssumeGS1");
            zxingView.IsAnalyzing = true;
            zxingView.IsScanning = true;
            // A missing key gives a null string, which Convert turns into 0 for the delays and
            // false for DisableAutofocus and UseNativeScanning.
            zxingView.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                UseFrontCameraIfAvailable = config?.UseFrontCameraIfAvailable ?? false,
                PossibleFormats = config?.PossibleFormatsEnum ?? new List<BarcodeFormat>
                    {
                        BarcodeFormat.UPC_A,
                        BarcodeFormat.UPC_E,
                        BarcodeFormat.UPC_EAN_EXTENSION,
                        BarcodeFormat.CODE_39,
                        BarcodeFormat.CODE_93,
                        BarcodeFormat.CODE_128,
                        BarcodeFormat.EAN_8,
                        BarcodeFormat.EAN_13
                    },
                DelayBetweenContinuousScans = Convert.ToInt32(await SecureStorage.GetAsync("DelayBetweenContinuousScans")),
                TryHarder = (tryHarder == "null") ? (bool?)null : Convert.ToBoolean(tryHarder),
                PureBarcode = (pureBarcode == "null") ? (bool?)null : Convert.ToBoolean(pureBarcode),
                UseCode39ExtendedMode = (useCode39ExtendedMode == "null") ? (bool?)null : Convert.ToBoolean(useCode39ExtendedMode),
                AssumeGS1 = (assumeGs1 == "null") ? (bool?)null : Convert.ToBoolean(assumeGs1),
                DisableAutofocus = Convert.ToBoolean(await SecureStorage.GetAsync("DisableAutofocus")),
                UseNativeScanning = Convert.ToBoolean(await SecureStorage.GetAsync("UseNativeScanning")),
                DelayBetweenAnalyzingFrames = Convert.ToInt32(await SecureStorage.GetAsync("DelayBetweenAnalyzingFrames")),
                InitialDelayBeforeAnalyzingFrames = Convert.ToInt32(await SecureStorage.GetAsync("InitialDelayBeforeAnalyzingFrames")),
            };
            base.OnAppearing();
        }
        protected async override void OnDisappearing()
        {
            // Clearing the flag makes the autofocus timer return false at its next tick, which
            // stops it.
            _isAutoFocusTimerRunning = false;
            await FlashlightOff();
            base.OnDisappearing();
        }
        async System.Threading.Tasks.Task FlashlightOff()
        {
            // On Android this flag stays false, so nothing is switched off there.
            if (_isFlashEnabled)
            {
                await Flashlight.TurnOffAsync();
            }
        }
        #region Events
        void ZXingScannerView_OnScanResult(Result result)
        {
            // The scan callback may run off the UI thread, so label and flag updates are
            // marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _upc.Text = result.Text;
                // The first scan starts one repeating autofocus timer, which ends when the page
                // disappears; a scan after that starts it again. The IsScanning check keeps the
                // requests from reaching a stopped view.
                if (_isAutoFocusTimerRunning)
                {
                    return;
                }
                _isAutoFocusTimerRunning = true;
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    if (zxingView.IsScanning)
                    {
                        zxingView.AutoFocus();
                    }
                    // Device.StartTimer repeats while this returns true, roughly every 2 seconds.
                    return _isAutoFocusTimerRunning;
                });
            });
        }
        async void Close_Clicked(object sender, EventArgs e)
        {
            await FlashlightOff();
            // Pops every popup on the stack, not only this page, with animation.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }
        async void Flash_Clicked(object sender, EventArgs e)
        {
            // Exceptions from the flashlight or torch are swallowed, so a failed toggle leaves the
            // page open and the flash state unchanged.
            try
            {
                #region iOS
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (_isFlashEnabled)
                    {
                        await Flashlight.TurnOffAsync();
                    }
                    else
                    {
                        await Flashlight.TurnOnAsync();
                    }
                    // The flag is flipped only after the await succeeds. If TurnOn or TurnOff
                    // throws, it keeps its old value.
                    _isFlashEnabled = !_isFlashEnabled;
                }
                #endregion
                #region Android
                else if (Device.RuntimePlatform == Device.Android)
                {
                    // The view toggles its own torch, so the page does not track whether it is on.
                    zxingView.ToggleTorch();
                }
                #endregion
            }
            catch (FeatureNotSupportedException) { }
            catch (PermissionException) { }
            catch (Exception) { }
        }
        #endregion
    }
}
