/*
 * Fetches the recent jobs list. On failure Jobs is left null, and the status and error are carried
 * alongside it on the result model.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Job;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class JobService : IJobService
    {
        public IRequestService RequestService => DependencyService.Get<IRequestService>();

        public async Task<RecentJobResponseModel> GetRecentJobs()
        {
            // The GET request carries no body or filter.
            ResponseObject response = await RequestService.SendRequest("jobs/recent", RequestType.Get, null);

            IEnumerable<CompletedServicesModel> jobs = null;

            if (response.IsSuccess)
            {
                // When the request succeeds, the body must be a JSON array of completed-service
                // entries.
                jobs = JsonConvert.DeserializeObject<IEnumerable<CompletedServicesModel>>(response.Data);
            }

            return new RecentJobResponseModel { Jobs = jobs, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }
    }
}
