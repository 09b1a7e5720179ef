/*
 * Pairs a job record with its display text; a null job marks the blank entry.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;

namespace SYLEMEX.Mobile.Converters
{
    public class JobWrapper
    {
        public CompletedServicesModel OriginalJob { get; set; }
        public string DisplayText { get; set; }
    }
}
