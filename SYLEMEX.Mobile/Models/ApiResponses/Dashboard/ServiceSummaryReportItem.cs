/*
 * One row of a service summary: category, number of services, an Order value and a Mode string.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ServiceSummaryReportItem : ApiResponseBase
    {
        public string Category { get; set; }
        public int NumberOfServices { get; set; }
        public int Order { get; set; }
        public string Mode { get; set; }
    }
}
