/*
 * Models charges returned by the charge API: ChargeModel is one service charge with its store,
 * job, merchandiser, pay rates, billing hours and approval status; MerchandiserInvoiceCharges
 * groups these with miscellaneous charges, and ChargeResponseModel wraps that group together with
 * the response base fields.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Charge
{
    public class ChargeModel
    {
        public int ChargeId { get; set; }
        public decimal Amount { get; set; }
        public int ServiceId { get; set; }
        public string Retailer { get; set; }
        public string StoreDescription { get; set; }
        public string ServiceType { get; set; }
        public string JobDescription { get; set; }
        public string Merchandiser { get; set; }
        public int MerchandiserId { get; set; }
        public string Product { get; set; }
        public DateTime CompletedDate { get; set; }
        public ApprovalStatus ApprovalStatus { get; set; }
        public decimal PayrateFlat { get; set; }
        public decimal PayratePerHour { get; set; }
        public decimal HoursForBilling { get; set; }
        public DateTime DateReportSubmitted { get; set; }
        public string AllExceptions { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// StoreNumber is nullable here, while ScheduleModel and ServiceReport hold it as a plain
        /// int.
        /// </summary>
        public int? StoreNumber { get; set; }
    }

    public class ChargeResponseModel : ApiResponseBase
    {
        public MerchandiserInvoiceCharges Charges { get; set; }
    }
    public class MerchandiserInvoiceCharges
    {
        public IEnumerable<ChargeModel> Charges { get; set; }
        /// <summary>
        /// The partial name MiscCharge.MiscCharges resolves through the enclosing ApiResponses
        /// namespace, so no extra using directive is needed.
        /// </summary>
        public IEnumerable<MiscCharge.MiscCharges> MiscCharges { get; set; }
    }
}
