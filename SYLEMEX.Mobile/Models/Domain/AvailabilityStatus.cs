/*
 * Has the same five names and values as the ApiResponses AvailabilityStatus, but is a separate
 * type.
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public enum AvailabilityStatus
    {
        Available,
        FullyBlocked,
        PartiallyBlocked,
        OverAllocated,
        Inactive,
    }
}
