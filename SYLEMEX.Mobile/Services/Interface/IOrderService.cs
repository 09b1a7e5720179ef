/*
 * Contract for orders: filtered jobs, a service's order header, order details, saving, submitting
 * and unsubmitting, scanner configuration, and device info.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Order;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Order;
using SYLEMEX.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IOrderService
    {
        Task<OrderJobResponseModel> GetJobs(OrderFilterModel filter);

        Task<OrderHeaderResponseModel> GetHeader(int serviceId);

        /// <summary>
        /// Order ids are long here, while UnSubmit takes an int.
        /// </summary>
        Task<OrderDetailResponseModel> GetDetail(long orderId);

        Task<OrderResponseModel> AddOrUpdate(OrderModel order);

        Task<ApiResponseBase> Submit(OrderSubmitModel submit);

        Task<ApiResponseBase> UnSubmit(int orderId);

        Task<ScannerConfigResponseModel> GetScannerConfig();

        Task<ApiResponseBase> AddOrUpdateDeviceInfo(DeviceInfoModel model);
    }
}
