/*
 * Pairs an availability status with a list of detail strings.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class Availability
    {
        public AvailabilityStatus Status { get; set; }
        public List<string> Details { get; set; }
    }
}
