/*
 * Holds optional criteria for querying charges by merchandiser, job, approval status, date range,
 * account manager and manual entry; every field is nullable, so any can be left unset.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using System;

namespace SYLEMEX.Mobile.Models.ApiRequests.Charge
{
    public class ChargeFilterModel
    {
        public int? MerchandiserId { get; set; }
        public int? JobId { get; set; }
        public ApprovalStatus? Status { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public int? AccountManagerId { get; set; }
        public bool? ManualEntryOnly { get; set; }
    }
}
