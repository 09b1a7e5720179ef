/*
 * Wraps the schedule endpoints. Each method calls SendRequest through the IRequestService resolved
 * from DependencyService and, on success, deserializes Data with Newtonsoft.Json. The status code
 * and error message are carried into the returned object, so callers can report failures without
 * catching exceptions.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Dashboard;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class ScheduleService : IScheduleService
    {
        public IRequestService RequestService => DependencyService.Get<IRequestService>();

        /// <summary>
        /// On failure the list holds a single placeholder whose ErrorMessage and StatusCode
        /// describe the error, so a non-empty list does not by itself mean success.
        /// </summary>
        public async Task<IEnumerable<ScheduleReAssignmentModel>> GetScheduleReassignments()
        {
            var response = await RequestService.SendRequest("dashboard/ScheduleSummary");
            if (response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<IEnumerable<ScheduleReAssignmentModel>>(response.Data);
            }
            else
            {
                return new List<ScheduleReAssignmentModel>
                {
                    new ScheduleReAssignmentModel{ ErrorMessage = response.ErrorMessage, StatusCode = response.StatusCode }
                };
            }
        }

        /// <summary>
        /// type picks the verb. For GET the estimate goes into the query string as Estimate in
        /// yyyy-MM-dd form and is dropped when null, while other verbs send it in a JSON body, null
        /// included.
        /// </summary>
        public async Task<ServiceConfirmationResponse> ServiceConfirmation(int serviceId, DateTime? estimateDate, RequestType type)
        {
            string formattedEstimateDate = null;

            if (estimateDate != null) 
            {
                formattedEstimateDate = estimateDate?.ToString("yyyy-MM-dd");
            }

            var response = await RequestService.SendRequest(
                $"schedule/confirmations/{serviceId}", type, new { Estimate = formattedEstimateDate });

            var responseObject = new ServiceConfirmationResponse();

            if (response.IsSuccess)
            {
                responseObject = JsonConvert.DeserializeObject<ServiceConfirmationResponse>(response.Data);
            }

            // Copied on both paths; after a success ErrorMessage is null because SendRequest
            // leaves it unset.
            responseObject.StatusCode = response.StatusCode;
            responseObject.ErrorMessage = response.ErrorMessage;

            return responseObject;
        }

        /// <summary>
        /// Only the status and error are returned and the body is not read, so success has to be
        /// judged from StatusCode or a null ErrorMessage.
        /// </summary>
        public async Task<ApiResponseBase> DeleteServiceConfirmation(int serviceId)
        {
            var response = await RequestService.SendRequest($"schedule/confirmations/{serviceId}", RequestType.Delete);

            return new ServiceConfirmationResponse
            {
                
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage,
            };
        }

        public async Task<SingleScheduleResponse> GetScheduleByService(int serviceId)
        {
            // Sent as schedule/service?serviceId=N; Schedule stays null on failure.
            var response = await RequestService.SendRequest("schedule/service", RequestType.Get, new { serviceId });

            Schedule schedule = null;
            if (response.IsSuccess)
            {
                schedule = JsonConvert.DeserializeObject<Schedule>(response.Data);
            }

            return new SingleScheduleResponse
            {
                Schedule = schedule,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage,
            };
        }
    }
}
