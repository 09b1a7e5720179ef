/*
 * One answered question in a saved report: question ID and display order, the answer and comments
 * as strings, the answer's DataType name, and a Flagged bit.
 */
namespace SYLEMEX.Mobile.Models.ApiRequests.ServiceReport
{
    public class SaveServiceReportDetail
    {
        public int DetailID { get; set; }
        public int QuestionID { get; set; }
        public int DisplaySequence { get; set; }
        public string Answer { get; set; }
        public string Comments { get; set; }
        public string DataType { get; set; }
        public bool Flagged { get; set; }
    }
}
