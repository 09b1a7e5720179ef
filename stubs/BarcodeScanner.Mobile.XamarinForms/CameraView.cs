// Stand-in for the BarcodeScanner.Mobile.XamarinForms package, used because NuGet here does not serve it.
using System;
using System.Collections.Generic;
using BarcodeScanner.Mobile.Core;
using Xamarin.Forms;

namespace BarcodeScanner.Mobile.XamarinForms
{
    /// <summary>
    /// The camera preview that reads barcodes. The phone's camera is the "Phone.Scan" message: its
    /// text is the code read. While the view is on screen (its parents reach the application) and
    /// scanning, a code read stops the scanning, as the package does, and raises OnDetected; the
    /// app sets IsScanning again to read the next one.
    /// </summary>
    public class CameraView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof(IsScanning), typeof(bool), typeof(CameraView), true, BindingMode.TwoWay);

        public CameraView()
        {
            MessagingCenter.Subscribe<object, string>(this, "Phone.Scan", OnCodeRead);
        }

        public event EventHandler<OnDetectedEventArg> OnDetected;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public int PreviewHeight { get; set; }

        public int PreviewWidth { get; set; }

        public bool TorchOn { get; set; }

        public bool VibrationOnDetected { get; set; } = true;

        /// <summary>Least time, in milliseconds, between two reads.</summary>
        public int ScanInterval { get; set; } = 500;

        private void OnCodeRead(object sender, string code)
        {
            if (!IsScanning || string.IsNullOrEmpty(code) || !IsOnScreen())
            {
                return;
            }

            IsScanning = false;
            var results = new List<BarcodeResult> { new BarcodeResult { DisplayValue = code } };
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = results });
        }

        private bool IsOnScreen()
        {
            Element element = this;
            while (element.Parent != null)
            {
                element = element.Parent;
            }

            return element is Application;
        }
    }
}
