/*
 * One page of schedules with total and filtered record counts, page number and size, and metadata
 * lookups. Payload names Domain.Schedule in full because a bare Schedule here resolves to the
 * enclosing namespace.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Schedule
{
    public class GetScheduleResponse : ApiResponseBase
    {
        public IEnumerable<SYLEMEX.Mobile.Models.Domain.Schedule> Payload { get; set; }
        public int TotalRecords { get; set; }
        public int TotalFilteredRecords { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public GetScheduleMetadata Metadata { get; set; }
    }
}
