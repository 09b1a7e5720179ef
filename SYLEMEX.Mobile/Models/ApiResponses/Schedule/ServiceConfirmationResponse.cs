/*
 * Holds the same fields as ServiceConfirmationModel, but this class derives from ApiResponseBase.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Schedule
{
    public class ServiceConfirmationResponse : ApiResponseBase
    {
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public DateTime? EstimatedDate { get; set; }
        public int EnteredByEmpId { get; set; }
        public DateTime EnteredDate { get; set; }
    }
}
