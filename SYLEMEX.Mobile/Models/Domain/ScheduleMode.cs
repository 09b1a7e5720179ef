/*
 * Unspecified is 0, so a default ScheduleMode value reads as Unspecified.
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public enum ScheduleMode
    {
        Unspecified,
        PendingServices,
        Saved,
        Submitted
    }
}
