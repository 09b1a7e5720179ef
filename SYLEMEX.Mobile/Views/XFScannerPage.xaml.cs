/*
 * A scanner popup page that writes each decoded barcode into a label owned by the caller and keeps
 * the caller's delete checkbox in step with its Mode switch. Scanning is either continuous or
 * manual. In manual mode the Scan button turns scanning on, and each detection turns it back off
 * after a pause. The scan interval is read from a JSON config in secure storage each time the page
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Threading.Tasks;
using BarcodeScanner.Mobile.Core;
using BarcodeScanner.Mobile.XamarinForms;
using SYLEMEX.Mobile.Models.Common;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SYLEMEX.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class XFScannerPage
    {
        /// <summary>
        /// Flipped on every ScanMode toggle rather than read from the switch, so it matches the
        /// switch only while this start value matches the switch's initial state.
        /// </summary>
        bool _isContinuousScan = true;

        private readonly Label _upc;
        private readonly CheckBox _isDeleteChecked;
        private bool _isFirstTime = true;

        public XFScannerPage(Label upc, CheckBox isDeleteChecked)
        {
            InitializeComponent();
            _upc = upc;
            _isDeleteChecked = isDeleteChecked;
            Mode.IsToggled = !isDeleteChecked.IsChecked;
            // The switch may already hold that value, and then no toggle event fired to skip.
            _isFirstTime = false;
            InitScanEnv();
            Methods.SetSupportBarcodeFormat(BarcodeFormats.All);
            On<iOS>().SetUseSafeArea(true);
        }

        protected override async void OnAppearing()
        {
            // A missing key gives null, which becomes an empty string; when the resulting config
            // is null, the interval falls back to 1500.
            ScanningConfigWithEnum config = JsonConvert.DeserializeObject<ScanningConfigWithEnum>(await SecureStorage.GetAsync("ScannerConfig") ?? string.Empty);
            Camera.ScanInterval = config?.DelayBetweenContinuousScans ?? 1500;
        }

        private void InitScanEnv()
        {
            // Rebuilds both labels from the caller's checkbox and the ScanMode switch; it is
            // called after every toggle that changes either one.
            ModeLabel.Text = _isDeleteChecked.IsChecked ? "Delete mode" : "Add mode";
            ModeLabel.TextColor = _isDeleteChecked.IsChecked ? Color.Red : Color.Green;
            ScanModeLabel.Text = ScanMode.IsToggled ? "Continuous scan" : "Manual scan";
            ScanModeLabel.TextColor = ScanMode.IsToggled ? Color.Blue : Color.DarkMagenta;
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }

        private void FlashlightButton_Clicked(object sender, EventArgs e)
        {
            Camera.TorchOn = !Camera.TorchOn;
        }

        private void CameraView_OnDetected(object sender, OnDetectedEventArg e)
        {
            // Only the first result is used, and the list is assumed to be non-empty.
            var upc = e.BarcodeResults[0].DisplayValue;
            Device.BeginInvokeOnMainThread(async () =>
            {
                _upc.Text = upc;
                // The 5000 pause comes before scanning is reset; in manual mode IsScanning then
                // becomes false until Scan is pressed again.
                await Task.Delay(5000);
                Camera.IsScanning = _isContinuousScan;
            });
        }

        private void ScanSwitch_OnToggled(object sender, EventArgs e)
        {
            _isContinuousScan = !_isContinuousScan;
            if (!_isContinuousScan)
            {
                Camera.IsScanning = false;
                ScanButton.IsVisible = true;
            }
            else
            {
                ScanButton.IsVisible = false;
            }

            InitScanEnv();
        }

        private void Scan_OnClicked(object sender, EventArgs e)
        {
            Camera.IsScanning = true;
        }

        private void Mode_OnToggled(object sender, ToggledEventArgs e)
        {
            // The constructor sets Mode.IsToggled, which fires this handler once when the value
            // changes; skipping that call keeps the caller's checkbox from being flipped on open.
            if (!_isFirstTime)
            {
                // Writes straight to the caller's checkbox, so the caller sees the add or delete
                // choice without any return value.
                _isDeleteChecked.IsChecked = !_isDeleteChecked.IsChecked;
                InitScanEnv();
            }

            _isFirstTime = false;
        }
    }
}
