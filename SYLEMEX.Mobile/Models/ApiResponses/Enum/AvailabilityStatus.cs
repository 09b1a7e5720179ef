/*
 * Five availability states, numbered 0 to 4 in declaration order.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Enum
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
