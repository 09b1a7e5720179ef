/*
 * Wraps the order endpoints of the backend: job lookup, order header and detail reads, saving,
 * submitting and unsubmitting orders, plus the mobile scanning configuration and device
 * registration. Each method sends a route, verb and optional body through the shared request
 * service. It deserializes JSON with Newtonsoft.Json only when the response succeeded and copies
 * the status code and error message onto the returned model. GetJobs and GetDetail substitute
 * empty results on failure, so callers can bind or iterate them without null checks.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Order;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Order;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class OrderService : IOrderService
    {
        /// <summary>
        /// Looked up from DependencyService on each access; nothing is cached in this class.
        /// </summary>
        private IRequestService RequestService => DependencyService.Get<IRequestService>();

        public async Task<OrderJobResponseModel> GetJobs(OrderFilterModel filter)
        {
            // The filter travels as a POST body rather than a query string, and the result is a
            // paged list whose second type argument is left as object.
            ResponseObject response = await RequestService.SendRequest("orders/jobs", RequestType.Post, filter);

            PageResult<OrderJobModel, object> result = null;
            if (response.IsSuccess)
            {
                result = JsonConvert.DeserializeObject<PageResult<OrderJobModel, object>>(response.Data);
            }

            return new OrderJobResponseModel()
            {
                Jobs = result ?? new PageResult<OrderJobModel, object>(),
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<OrderHeaderResponseModel> GetHeader(int serviceId)
        {
            ResponseObject response = await RequestService.SendRequest($"orders/header?serviceId={serviceId}");

            // The server's JSON is the response model itself, so the whole object is replaced on
            // success. The pre-built instance survives only on failure, and then carries just the
            // status and error set below.
            OrderHeaderResponseModel header = new OrderHeaderResponseModel();
            if (response.IsSuccess)
            {
                header = JsonConvert.DeserializeObject<OrderHeaderResponseModel>(response.Data);
            }

            // Set after deserialization so the transport status overwrites any matching fields
            // that came in the payload.
            header.StatusCode = response.StatusCode;
            header.ErrorMessage = response.ErrorMessage;

            return header;
        }

        public async Task<OrderDetailResponseModel> GetDetail(long orderId)
        {
            ResponseObject response = await RequestService.SendRequest($"orders/detail?orderId={orderId}");

            IEnumerable<OrderDetailModel> orderDetails = null;
            if (response.IsSuccess)
            {
                orderDetails = JsonConvert.DeserializeObject<IEnumerable<OrderDetailModel>>(response.Data);
            }

            return new OrderDetailResponseModel()
            {
                OrderDetail = orderDetails ?? new List<OrderDetailModel>(),
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<OrderResponseModel> AddOrUpdate(OrderModel order)
        {
            ResponseObject response = await RequestService.SendRequest($"orders", RequestType.Post, order);
            OrderResponseModel responseModel = new OrderResponseModel();
            if (response.IsSuccess)
            {
                // The anonymous instance is only a shape template for DeserializeAnonymousType.
                // Only OrderId is read from the body, any other fields are ignored, and a body
                // without OrderId yields 0.
                var result = new { OrderId = 0 };
                result = JsonConvert.DeserializeAnonymousType(response.Data, result);
                responseModel.OrderId = result.OrderId;
            }

            responseModel.StatusCode = response.StatusCode;
            responseModel.ErrorMessage = response.ErrorMessage;
            return responseModel;
        }

        public async Task<ApiResponseBase> Submit(OrderSubmitModel submit)
        {
            ResponseObject response = await RequestService.SendRequest($"orders/submit", RequestType.Post, submit);

            return new ApiResponseBase()
            {
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<ApiResponseBase> UnSubmit(int orderId)
        {
            // Posts to the order's own submit route with no body, unlike Submit, which posts a
            // model to orders/submit.
            ResponseObject response = await RequestService.SendRequest($"orders/{orderId}/submit", RequestType.Post);

            return new ApiResponseBase()
            {
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }
    
        public async Task<ScannerConfigResponseModel> GetScannerConfig()
        {
            ResponseObject response = await RequestService.SendRequest($"mobileConfig/scanning");

            ScannerConfigResponseModel result = new ScannerConfigResponseModel();

            if (response.IsSuccess)
            {
                // Config is set only on success; on failure it keeps whatever the new
                // ScannerConfigResponseModel initializes it to.
                result.Config = JsonConvert.DeserializeObject<ScanningConfig>(response.Data);
            }

            result.StatusCode = response.StatusCode;
            result.ErrorMessage = response.ErrorMessage;

            return result;
        }

        public async Task<ApiResponseBase> AddOrUpdateDeviceInfo(DeviceInfoModel model)
        {
            ResponseObject response = await RequestService.SendRequest($"mobileConfig/deviceInfo", RequestType.Post, model);

            // Only status and error are filled, and callers see the returned object through its
            // ApiResponseBase type.
            return new ScannerConfigResponseModel()
            {
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }
    }
}
