/*
 * Describes a report template: which photos, signoff, deficiency form and release it requires, the
 * client comments label, its job and product, a service date range, and ReportLayoutDetail
 * questions, each with possible Answers and flagged items.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    public class ReportLayout
    {
        public int ReportId { get; set; }
        public string Description { get; set; }
        public bool Inactive { get; set; }
        public bool NewFormat { get; set; }
        public bool PhotosRequired { get; set; }
        public bool SignoffRequired { get; set; }
        public bool DeficiencyFormRequired { get; set; }
        public bool ReleaseRequired { get; set; }
        public string ClientCommentsLabel { get; set; }
        public string Job { get; set; }
        public string Product { get; set; }
        public int JobId { get; set; }
        public int JobProductId { get; set; }
        public int ProductId { get; set; }
        public bool MatchDateRange { get; set; }
        public bool DisplayCompletionChartToClient { get; set; }
        /// <summary>
        /// ServiceFromDate and ServiceToDate are not nullable, so an unset range arrives as
        /// default(DateTime) values.
        /// </summary>
        public DateTime ServiceFromDate { get; set; }
        public DateTime ServiceToDate { get; set; }
        public IEnumerable<ReportLayoutDetail> Details { get; set; }
    }

    public class ReportLayoutDetail
    {
        public int DetailId { get; set; }
        public int DisplaySequence { get; set; }
        public int QuestionId { get; set; }
        public string QuestionText { get; set; }
        public string SummaryHeading { get; set; }
        public bool OnClientSummary { get; set; }
        public bool AllowComments { get; set; }
        public bool IsHeader { get; set; }
        /// <summary>
        /// FlaggedItems is a list of integers, while SaveServiceReportDetail sends back a single
        /// Flagged bool for each question.
        /// </summary>
        public IEnumerable<int> FlaggedItems { get; set; }
        public IEnumerable<Answer> Answers { get; set; }
    }
}
