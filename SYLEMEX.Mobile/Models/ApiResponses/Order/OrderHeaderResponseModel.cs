/*
 * Header of one order: its ID, a no-order value, whether the order and service were submitted,
 * planogram ID and code, category, store, job description and date window.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class OrderHeaderResponseModel : ApiResponseBase
    {
        public long OrderId { get; set; }
        /// <summary>
        /// NoOrderNeeded is a nullable byte, not a bool, so it holds a number or null rather than
        /// true or false.
        /// </summary>
        public byte? NoOrderNeeded { get; set; }
        public bool IsOrderSubmitted { get; set; }
        public int PlanogramId { get; set; }
        public string PlanogramCode { get; set; }
        public string Category { get; set; }
        public int? StoreNumber { get; set; }
        public string JobDescription { get; set; }
        public bool? IsServiceSubmitted { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
    }
}
