// Stand-in for the ZXing.Net.Mobile.Forms package, used because NuGet here does not serve it.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    /// <summary>How the scanner looks for barcodes.</summary>
    public class MobileBarcodeScanningOptions
    {
        public bool UseFrontCameraIfAvailable { get; set; }

        /// <summary>The formats looked for; empty or null means any.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public int DelayBetweenContinuousScans { get; set; } = 1000;

        public bool? TryHarder { get; set; }

        public bool? PureBarcode { get; set; }

        public bool? UseCode39ExtendedMode { get; set; }

        public bool? AssumeGS1 { get; set; }

        public bool DisableAutofocus { get; set; }

        public bool UseNativeScanning { get; set; }

        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;
    }
}
