/*
 * Combines an AvailabilityStatus value with a list of detail strings.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.Domain
{
    public class Availability
    {
        public AvailabilityStatus Status { get; set; }
        public List<string> Details { get; set; }
    }
}
