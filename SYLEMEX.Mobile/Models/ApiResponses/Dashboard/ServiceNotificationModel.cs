/*
 * Groups dashboard notices into four ServiceNotification lists: due within 48 hours, unconfirmed,
 * saved, and confirmed without a date.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Dashboard
{
    public class ServiceNotificationModel : ApiResponseBase
    {
        public IEnumerable<ServiceNotification> ComingDueIn48Hours { get; set; }
        public IEnumerable<ServiceNotification> UnconfirmedServices { get; set; }
        public IEnumerable<ServiceNotification> SavedServices { get; set; }
        public IEnumerable<ServiceNotification> ConfirmedWithoutDateServices { get; set; }
    }
}
