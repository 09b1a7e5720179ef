/*
 * Flat record for one scheduled service. It holds the date window and time limit, the merchandiser
 * and their availability, the account manager, retailer, store, service type, job and product, pay
 * rates, progress flags and an optional ServiceConfirmation. Each *IsUpdated flag sits beside the
 * field it names.
 */
using System;

namespace SYLEMEX.Mobile.Models.Domain
{
    public class Schedule
    {
        public int ServiceId { get; set; }
        public decimal TimeLimit { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
        public int MerchandiserId { get; set; }
        public string Merchandiser { get; set; }
        public Availability MerchandiserAvailability { get; set; }
        public bool IsTemporary { get; set; }
        public int AcctManagerId { get; set; }
        public string AccountManager { get; set; }
        public int RetailerId { get; set; }
        public string RetailerName { get; set; }
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        /// <summary>
        /// An int here, while Store.StoreNumber is a string, so any comparison between the two
        /// needs a conversion.
        /// </summary>
        public int StoreNumber { get; set; }
        public bool IsTravelRegion { get; set; }
        public int ServiceTypeId { get; set; }
        public string ServiceType { get; set; }
        public int JobId { get; set; }
        public string JobNumber { get; set; }
        public string JobDescription { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal PayrateFlat { get; set; }
        public decimal PayratePerHour { get; set; }
        /// <summary>
        /// Nullable, unlike the two pay rates, so "no billable hours" can be told apart from zero.
        /// </summary>
        public decimal? BillableHours { get; set; }
        /// <summary>
        /// These flags are plain auto-properties. Changing a value such as EarliestDate never sets
        /// its flag, so whatever code changes the value has to set the flag too.
        /// </summary>
        public bool EarliestDateIsUpdated { get; set; }
        public bool EmployeeAssignedIdIsUpdated { get; set; }
        public bool LatestDateIsUpdated { get; set; }
        public bool TimeLimitIsUpdated { get; set; }
        public bool ServiceTypeIdIsUpdated { get; set; }

        public bool IsHighlighted { get; set; }
        public bool PayrateIsUpdated { get; set; }
        /// <summary>
        /// Null when no date is set, unlike EarliestDate and LatestDate, which always hold a value.
        /// </summary>
        public DateTime? CompletedDate { get; set; }
        public DateTime? DateReportSubmitted { get; set; }
        public bool IsActivated { get; set; }
        public bool IsSubmitted { get; set; }
        public bool IsHistory { get; set; }
        public string Category { get; set; }
        public string ProductCategory { get; set; }
        public string ConsumerGroup { get; set; }
        public string Trait { get; set; }
        /// <summary>
        /// A reference-type auto-property, so it is null until assigned. Readers must check for
        /// null before using it.
        /// </summary>
        public ServiceConfirmation ServiceConfirmation { get; set; }
    }
}
