/*
 * Lookup tables keyed by integer ID: job and retailer names as strings, and full Store objects for
 * stores.
 */
using SYLEMEX.Mobile.Models.Domain;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Schedule
{
    public class GetScheduleMetadata
    {
        public Dictionary<int, string> Jobs { get; set; }

        public Dictionary<int, string> Retailers { get; set; }

        public Dictionary<int, Store> Stores { get; set; }
    }
}
