/*
 * Contract for dashboard data: schedule summaries, service notifications, and confirmed services
 * between two dates.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Dashboard;
using SYLEMEX.Mobile.Models.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IDashboardService
    {
        Task<IEnumerable<ServiceSummaryReportItem>> GetScheduleSummaries();

        Task<ServiceNotificationModel> GetNotifications();

        Task<IEnumerable<ScheduleModel>> GetConfirmedServices(DateTime fromDate, DateTime toDate);
    }
}
