/*
 * One list option for a question. FlaggedItemID is nullable, so it can be absent.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    public class QuestionListItem
    {
        public int QuestionID { get; set; }
        public string ItemText { get; set; }
        public int ListItemID { get; set; }
        public int? FlaggedItemID { get; set; }
    }
}
