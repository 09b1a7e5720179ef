/*
 * Confirmation entry for a service. EstimatedDate is nullable, so a confirmation can exist without
 * an estimated date.
 */
using System;

namespace SYLEMEX.Mobile.Models.Domain
{
    public class ServiceConfirmation
    {
        public int Id { get; set; }
        public int ServiceId { get; set; }
        public DateTime? EstimatedDate { get; set; }
        public int EnteredByEmpId { get; set; }
        public DateTime EnteredDate { get; set; }
    }
}
