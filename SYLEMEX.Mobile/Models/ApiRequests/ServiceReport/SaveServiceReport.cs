/*
 * Carries a service report being saved: who modified it and when, completion date, time in and
 * out, billable hours, comments, submission and release flags, and one SaveServiceReportDetail per
 * question.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiRequests.ServiceReport
{
    public class SaveServiceReport
    {
        public int ServiceID { get; set; }
        public int ModifiedByEmpID { get; set; }
        public int ReportID { get; set; }
        public DateTime? CompletedDate { get; set; }
        public DateTime DateModified { get; set; }
        /// <summary>
        /// TimeIn and TimeOut are nullable decimals, not DateTime values.
        /// </summary>
        public decimal? TimeIn { get; set; }
        public decimal? TimeOut { get; set; }
        public decimal? BillableHours { get; set; }
        public string Comments { get; set; }
        public string ClientComments { get; set; }
        public bool IsSubmitted { get; set; }
        public IEnumerable<SaveServiceReportDetail> Details { get; set; }
        public bool ReleaseRequired { get; set; }
    }
}
