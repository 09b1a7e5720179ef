/*
 * Returns one ScanningConfig together with the response base fields.
 */
using SYLEMEX.Mobile.Models.Common;

namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class ScannerConfigResponseModel : ApiResponseBase
    {
        public ScanningConfig Config { get; set; }
    }
}
