/*
 * Rates for miscellaneous charges: a per-page print rate, high and low travel rates split by
 * TravelHighLowKmThreshold, hourly and flat travel rates, and a continuity value.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class MiscChargeRates
    {
        public decimal PrintPerPageRate { get; set; }
        public int TravelHighLowKmThreshold { get; set; }
        public decimal TravelHighKmRate { get; set; }
        public decimal TravelLowKmRate { get; set; }
        public decimal TravelPerHourRate { get; set; }
        public decimal TravelFlatRate { get; set; }
        public decimal TravelContinuity { get; set; }
    }
}
