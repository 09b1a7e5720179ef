/*
 * Pairs an answer's numeric id with its text.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    public class Answer
    {
        public int AnswerId { get; set; }
        public string AnswerText { get; set; }
    }
}
