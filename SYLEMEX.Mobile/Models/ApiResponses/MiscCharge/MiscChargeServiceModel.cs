/*
 * MiscChargeServiceModel carries one miscellaneous charge with amount, approval status, up to two
 * unit-and-rate pairs, its jobs and services, and a travel type; MiscChargeView adds a display
 * name, and the response wraps one charge.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class MiscChargeServiceModel
    {
        public int? EmployeeId { get; set; }
        public int MiscChargeId { get; set; }
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public bool IsNoJobs { get; set; }
        public ApprovalStatus ApprovalStatus { get; set; }
        public decimal? Units { get; set; }
        public decimal? MiscChargeRate { get; set; }
        public decimal? Units2 { get; set; }
        public decimal? MiscChargeRate2 { get; set; }
        public IEnumerable<int> JobIds { get; set; }
        public List<int> ServiceIds { get; set; }
        public int TravelChargeTypeId { get; set; }
        public string TravelChargeType { get; set; }
    }

    public class MiscChargeView : MiscChargeServiceModel
    {
        public string MiscCharge { get; set; }
        /// <summary>
        /// The new modifier hides the base IsNoJobs with separate storage, so code that holds the
        /// object as MiscChargeServiceModel reads and writes the base value, not this one.
        /// </summary>
        public new bool IsNoJobs { get; set; }
    }

    public class MiscChargeServiceResponseModel : ApiResponseBase
    {
        public MiscChargeServiceModel MiscCharge { get; set; }
    }
}
