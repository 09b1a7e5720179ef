/*
 * Wraps one Domain Schedule, named in full because Schedule here also names the enclosing
 * namespace.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Schedule
{
    public class SingleScheduleResponse : ApiResponseBase
    {
        public SYLEMEX.Mobile.Models.Domain.Schedule Schedule { get; set; }
    }
}
