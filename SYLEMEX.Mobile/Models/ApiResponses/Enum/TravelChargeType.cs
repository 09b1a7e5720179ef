/*
 * Four travel charge modes, numbered 0 to 3 in declaration order.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Enum
{
    public enum TravelChargeType
    {
        PerKm,
        PerHour,
        FlatRate,
        KmAndHour
    }

}
