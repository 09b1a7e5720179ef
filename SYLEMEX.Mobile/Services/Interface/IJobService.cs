/*
 * Contract with a single call that fetches recent jobs as a RecentJobResponseModel.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Job;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IJobService
    {
        Task<RecentJobResponseModel> GetRecentJobs();
    }
}
