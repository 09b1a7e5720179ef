// Stand-in for the ZXing.Net.Mobile.Forms package, used because NuGet here does not serve it.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The camera preview that reads barcodes. The phone's camera is the "Phone.Scan" message: its
    /// text is the code read. While the view is on screen (its parents reach the application),
    /// scanning and analyzing, each code read raises OnScanResult.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(
            nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(
            nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView), null);

        private bool _isTorchOn;

        public ZXingScannerView()
        {
            MessagingCenter.Subscribe<object, string>(this, "Phone.Scan", OnCodeRead);
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        /// <summary>Focuses the camera; the stand-in camera is always in focus.</summary>
        public void AutoFocus()
        {
        }

        public void ToggleTorch()
        {
            _isTorchOn = !_isTorchOn;
        }

        private void OnCodeRead(object sender, string code)
        {
            if (!IsScanning || !IsAnalyzing || string.IsNullOrEmpty(code) || !IsOnScreen())
            {
                return;
            }

            // The stand-in camera reads only the code's text, which is all the app reads.
            OnScanResult?.Invoke(new Result(code, null, null, BarcodeFormat.All_1D));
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

    /// <summary>The text shown over the camera preview.</summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(
            nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public ZXingDefaultOverlay()
        {
            var bottomLabel = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center
            };
            bottomLabel.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            Children.Add(bottomLabel);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }
    }
}
