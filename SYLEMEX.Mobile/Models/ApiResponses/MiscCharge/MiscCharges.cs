/*
 * One miscellaneous charge as listed beside service charges in MerchandiserInvoiceCharges: amount,
 * service, comments, description, entry time, approval status, merchandiser, a jobs summary
 * string, billable hours, up to two nullable unit-and-rate pairs, and a travel charge type given
 * as both ID and text.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class MiscCharges
    {
        public int ChargeId { get; set; }
        public decimal Amount { get; set; }
        public int ServiceId { get; set; }
        public string Comments { get; set; }
        public string Description { get; set; }
        public DateTime DateEntered { get; set; }
        public ApprovalStatus ApprovalStatus { get; set; }
        public string Merchandiser { get; set; }
        public int MerchandiserId { get; set; }
        public string AllJobs { get; set; }
        public decimal? BillableHours { get; set; }
        public decimal? Units { get; set; }
        public decimal? MiscChargeRate { get; set; }
        public decimal? Units2 { get; set; }
        public decimal? MiscChargeRate2 { get; set; }
        public int TravelChargeTypeId { get; set; }
        public string TravelChargeType { get; set; }
    }
}
