/*
 * ServiceReport is the full report for one service: merchandiser, job, product, retailer, store
 * and schedule window, time and pay fields, upload and requirement flags, answered details, images
 * and order counts. ServiceReportDetail holds one question and its answer; it extends
 * BaseViewModel<ServiceReport>, and its Answer and Comments setters pass through SetProperty.
 */
using SYLEMEX.Mobile.ViewModels;
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    public class ServiceReport : ApiResponseBase
    {
        public int ServiceId { get; set; }
        public int MerchandiserId { get; set; }
        public string MerchandiserName { get; set; }
        public string AccountManager { get; set; }
        public int JobId { get; set; }
        public string Job { get; set; }
        public string JobNumber { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public string Retailer { get; set; }
        public string Fixture { get; set; }
        public int StoreNumber { get; set; }
        public string StoreName { get; set; }
        public string ServiceType { get; set; }
        public DateTime EarliestDate { get; set; }
        public DateTime LatestDate { get; set; }
        public decimal TimeLimit { get; set; }
        public DateTime? CompletedDate { get; set; }
        public string Comments { get; set; }
        public string ClientComments { get; set; }
        public decimal? TimeIn { get; set; }
        public decimal? TimeOut { get; set; }
        public decimal? MinHours { get; set; }
        public decimal? BillableHours { get; set; }
        public decimal PayrateFlat { get; set; }
        public decimal PayratePerHour { get; set; }
        public bool IsSubmitted { get; set; }
        public bool PhotosUploaded { get; set; }
        public bool SignoffUploaded { get; set; }
        public bool DeficiencyFormUploaded { get; set; }
        public int ReportId { get; set; }
        public bool NewFormat { get; set; }
        /// <summary>
        /// These requirement flags repeat the ones in ReportLayout and pair with the Uploaded flags
        /// above.
        /// </summary>
        public bool PhotosRequired { get; set; }
        public bool SignoffRequired { get; set; }
        public bool DeficiencyFormRequired { get; set; }
        public bool ReleaseRequired { get; set; }
        public string ClientCommentsLabel { get; set; }
        public IEnumerable<ServiceReportDetail> Details { get; set; }
        public IEnumerable<string> Images { get; set; }
        public int TotalOrders { get; set; }
        public int SubmittedOrders { get; set; }
    }

    public class ServiceReportDetail : BaseViewModel<ServiceReport>
    {
        /// <summary>
        /// Backing fields exist only for Answer and Comments so their setters can go through
        /// SetProperty; the other members are plain auto-properties.
        /// </summary>
        private string _answer;
        private string _comments;

        public int DetailID { get; set; }
        /// <summary>
        /// DetailID and ReportDetailID are separate values, and SaveServiceReportDetail sends back
        /// only DetailID.
        /// </summary>
        public int ReportDetailID { get; set; }
        public int DisplaySequence { get; set; }
        public int QuestionID { get; set; }
        public string QuestionText { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// SetProperty gets the field by reference and the name as a literal string, so renaming
        /// the property without changing "Answer" or "Comments" leaves the old name being passed.
        /// </summary>
        public string Answer { get { return _answer; } set { SetProperty(ref _answer, value, "Answer"); } }
        public string Comments { get { return _comments; } set { SetProperty(ref _comments, value, "Comments"); } }
        public bool AllowComments { get; set; }

        public IEnumerable<QuestionListItem> QuestionListItems { get; set; }
    }
}
