/*
 * Contract for API calls: authentication, lists of retailers, jobs and stores, and a schedule
 * query. Of the two token calls, IsValidToken answers synchronously and EnsureValidToken is
 * awaited.
 */
using System.Collections.Generic;
using SYLEMEX.Mobile.Models.ApiRequests;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.Common;
using System.Threading.Tasks;
using SYLEMEX.Mobile.Models.Domain;
using Task = System.Threading.Tasks.Task;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IApiAccessService
    {
        Task<AuthenticateResponse> Authenticate(AuthenticateRequest request);

        Task<IEnumerable<Retailer>> GetRetailers();

        Task<IEnumerable<Job>> GetJobs();

        Task<IEnumerable<Store>> GetStores();

        Task<GetScheduleResponse> GetSchedule(GetScheduleRequest request);

        bool IsValidToken();

        Task EnsureValidToken();
    }
}
