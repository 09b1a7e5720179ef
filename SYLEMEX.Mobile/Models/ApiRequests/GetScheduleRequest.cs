/*
 * Describes a paged schedule query: a mode, sort options, page number and size, ID lists for
 * stores, retailers, jobs and merchandisers, an optional earliest and latest date, and whether the
 * reply should include filter lists.
 */
using SYLEMEX.Mobile.Models.Domain;
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiRequests
{
    public class GetScheduleRequest
    {
        public ScheduleMode Mode { get; set; }
        public Dictionary<string, bool> SortOptions { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<int> StoreIds { get; set; }
        public IEnumerable<int> RetailerIds { get; set; }
        public IEnumerable<int> JobIds { get; set; }
        public IEnumerable<int> MerchandiserIds { get; set; }
        public DateTime? EarliestDate { get; set; }
        public DateTime? LatestDate { get; set; }
        public bool IncludeFilterLists { get; set; }
    }
}
