/*
 * Contract for schedules: pending reassignments, service confirmations, and the schedule of one
 * service.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Dashboard;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IScheduleService
    {
        Task<IEnumerable<ScheduleReAssignmentModel>> GetScheduleReassignments();

        /// <summary>
        /// One call serves several actions, chosen by RequestType. The estimate date may be null.
        /// </summary>
        Task<ServiceConfirmationResponse> ServiceConfirmation(int serviceId, DateTime? estimateDate, RequestType type);

        Task<ApiResponseBase> DeleteServiceConfirmation(int serviceId);

        Task<SingleScheduleResponse> GetScheduleByService(int serviceId);
    }
}
