// Stand-in for the BarcodeScanner.Mobile.XamarinForms package, used because NuGet here does not serve it.
using System;
using System.Collections.Generic;

namespace BarcodeScanner.Mobile.Core
{
    [Flags]
    public enum BarcodeFormats
    {
        All = 65535
    }

    /// <summary>One barcode the camera read.</summary>
    public class BarcodeResult
    {
        public string DisplayValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public static class Methods
    {
        internal static BarcodeFormats SupportedFormats { get; private set; } = BarcodeFormats.All;

        /// <summary>Sets the formats the camera looks for.</summary>
        public static void SetSupportBarcodeFormat(BarcodeFormats formats)
        {
            SupportedFormats = formats;
        }
    }
}
