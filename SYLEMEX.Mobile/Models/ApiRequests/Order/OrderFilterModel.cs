/*
 * Requests one page of orders, optionally for a single merchandiser, with per-field sort options.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiRequests.Order
{
    public class OrderFilterModel
    {
        public int? MerchandiserId { get; set; }
        public Dictionary<string, bool> SortOptions { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
    }
}
