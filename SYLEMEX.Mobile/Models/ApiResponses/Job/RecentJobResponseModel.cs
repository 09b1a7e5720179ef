/*
 * Returns recent jobs as CompletedServicesModel items, the same type that
 * CompletedServicesResponseModel uses.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Job
{
    public class RecentJobResponseModel : ApiResponseBase
    {
        public IEnumerable<CompletedServicesModel> Jobs { get; set; }
    }
}
