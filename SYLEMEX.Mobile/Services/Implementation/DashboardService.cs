/*
 * Fetches the dashboard schedule summary, notifications and confirmed services. On failure, the
 * methods that return lists give back a single placeholder item that holds only the error message
 * and status code. Callers must therefore inspect that item instead of treating a non-empty list
 * as data.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Dashboard;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class DashboardService : IDashboardService
    {
        public IRequestService RequestService => DependencyService.Get<IRequestService>();

        public async Task<IEnumerable<ServiceSummaryReportItem>> GetScheduleSummaries()
        {
            ResponseObject response = await RequestService.SendRequest($"dashboard/ScheduleSummary", RequestType.Get);

            if (response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<IEnumerable<ServiceSummaryReportItem>>(response.Data);
            }

            // This is the failure placeholder: a one-element list whose item holds the error and
            // status but no summary fields.
            return new List<ServiceSummaryReportItem>
            {
                new ServiceSummaryReportItem
                {
                    ErrorMessage = response.ErrorMessage,
                    StatusCode = response.StatusCode
                }
            };
        }

        public async Task<ServiceNotificationModel> GetNotifications()
        {
            ResponseObject response = await RequestService.SendRequest($"dashboard/Notifications", RequestType.Get);

            if (response.IsSuccess)
            {
                ServiceNotificationModel serviceNotificationModel = JsonConvert.DeserializeObject<ServiceNotificationModel>(response.Data);
                // The status code is set from the transport response, and it overrides any value
                // that came in the body.
                serviceNotificationModel.StatusCode = response.StatusCode;

                return serviceNotificationModel;
            }

            // On failure the model holds only the error fields.
            return new ServiceNotificationModel
            {
                ErrorMessage = response.ErrorMessage,
                StatusCode = response.StatusCode
            };
        }

        public async Task<IEnumerable<ScheduleModel>> GetConfirmedServices(DateTime fromDate, DateTime toDate)
        {
            // Only the date part is sent, in a year.month.day form with dot separators, so the
            // time of day in either argument is dropped.
            ResponseObject response = await RequestService.SendRequest($"dashboard/ConfirmedServices?fromDate={fromDate:yyyy.MM.dd}&toDate={toDate:yyyy.MM.dd}", RequestType.Get);

            if (response.IsSuccess)
            {
                return JsonConvert.DeserializeObject<IEnumerable<ScheduleModel>>(response.Data);
            }

            // This is the same one-item error placeholder used by GetScheduleSummaries.
            return new List<ScheduleModel>
            {
                new ScheduleModel
                {
                    ErrorMessage = response.ErrorMessage,
                    StatusCode = response.StatusCode
                }
            };
        }
    }
}
