/*
 * Returns one page of jobs through PageResult with OrderJobModel items and object as its second
 * type argument; each item gives service, retailer, store, date window, job number and the
 * merchandiser, whose ID may be null.
 */
using SYLEMEX.Mobile.Models.Common;
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class OrderJobResponseModel : ApiResponseBase
    {
        public PageResult<OrderJobModel, object> Jobs { get; set; }
    }

    public class OrderJobModel
    {
        public int ServiceID { get; set; }
        public string RetailerName { get; set; }
        public int StoreNumber { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
        public string JobNumber { get; set; }
        public int? MerchandiserId { get; set; }
        public string Merchandiser { get; set; }
    }
}
