/*
 * One dashboard notice giving a job number, store number and due date.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ServiceNotification
    {
        public string JobNumber { get; set; }
        public DateTime DueDate { get; set; }
        public int StoreNumber { get; set; }
    }
}
