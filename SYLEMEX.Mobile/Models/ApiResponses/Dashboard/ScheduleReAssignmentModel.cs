/*
 * Records a service moving from one employee to another: both employees' IDs and names, whether
 * the move is temporary and whether backup or supply is sent, who changed it and when, who acted
 * on it, and job, store, dates and retailer.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ScheduleReAssignmentModel : ApiResponseBase
    {
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public int OldEmployeeAssignedId { get; set; }
        public int NewEmployeeAssignedId { get; set; }
        public string OldEmployee { get; set; }
        public string NewEmployee { get; set; }
        public bool IsTemporary { get; set; }
        public bool SendBackup { get; set; }
        public bool SendSupply { get; set; }
        public int ModifiedByEmpId { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime DateModified { get; set; }
        public string JobNumber { get; set; }
        public int StoreNumber { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
        public int ActedByEmpId { get; set; }
        public DateTime DateActed { get; set; }
        /// <summary>
        /// DateActed is not nullable, so a record that was never acted on still holds
        /// default(DateTime); read IsActed instead of the date.
        /// </summary>
        public bool IsActed { get; set; }
        public int RetailerId { get; set; }
        public string RetailerFullName { get; set; }
    }
}
