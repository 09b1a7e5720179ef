/*
 * Returns a sequence of completed services, reusing CompletedServicesModel from the Service
 * namespace.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class CompletedServicesResponseModel : ApiResponseBase
    {
        public IEnumerable<CompletedServicesModel> CompletedServices { get; set; }
    }
}
