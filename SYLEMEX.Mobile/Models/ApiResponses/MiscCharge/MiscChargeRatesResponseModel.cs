/*
 * Returns one MiscChargeRates set together with the response base fields.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class MiscChargeRatesResponseModel : ApiResponseBase
    {
        public MiscChargeRates Rates { get; set; }
    }
}
