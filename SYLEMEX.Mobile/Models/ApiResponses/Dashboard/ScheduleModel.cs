/*
 * Dashboard schedule summary: time limit, date window, store and job numbers, and a
 * ServiceConfirmation that stays null unless set.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ScheduleModel : ApiResponseBase
    {
        public decimal TimeLimit { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
        public int StoreNumber { get; set; }
        public string JobNumber { get; set; }

        public ServiceConfirmationModel ServiceConfirmation { get; set; }
    }
}
