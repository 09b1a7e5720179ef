/*
 * One confirmation of a service: who entered it and when, and an estimated date that may be null.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ServiceConfirmationModel
    {
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public DateTime? EstimatedDate { get; set; }
        public int EnteredByEmpId { get; set; }
        public DateTime EnteredDate { get; set; }
    }
}
