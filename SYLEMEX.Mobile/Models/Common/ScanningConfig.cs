/*
 * Scanner settings, with barcode formats stored as ints. The subclass adds a list typed as ZXing
 * BarcodeFormat. The two lists are independent properties and nothing here keeps them in step.
 */
using System.Collections.Generic;
using ZXing;

namespace SYLEMEX.Mobile.Models.Common
{
    public class ScanningConfig
    {
        public List<int> PossibleFormats { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
    }

    public class ScanningConfigWithEnum : ScanningConfig
    {
        public List<BarcodeFormat> PossibleFormatsEnum { get; set; }
    }
}
