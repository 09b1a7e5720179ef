/*
 * Loads, saves and submits service reports and uploads or deletes their photos through
 * IRequestService, with AutoMapper turning a ServiceReport into the SaveServiceReport payload.
 * Save, Submit and UnSubmit report only success as a bool, while the other calls return objects
 * carrying status and error.
 */
using AutoMapper;
using SYLEMEX.Mobile.Models.ApiRequests.ServiceReport;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class ServiceReportService : IServiceReportService
    {
        private IRequestService RequestService => DependencyService.Get<IRequestService>();
        private IMapper Mapper => DependencyService.Get<IMapper>();

        public async Task<ServiceReport> GetServiceReport(int serviceId)
        {
            var response = await RequestService.SendRequest($"serviceReports/{serviceId}");

            ServiceReport serviceReport = null;
            if (response.IsSuccess)
            {
                serviceReport = JsonConvert.DeserializeObject<ServiceReport>(response.Data);
            }

            // Callers always receive a report object; on failure it is empty apart from StatusCode
            // and ErrorMessage.
            if (serviceReport == null)
            {
                serviceReport = new ServiceReport();
            }

            serviceReport.StatusCode = response.StatusCode;
            serviceReport.ErrorMessage = response.ErrorMessage;
            return serviceReport;
        }

        public async Task<bool> Save(ServiceReport serviceReport)
        {
            var model = Mapper.Map<SaveServiceReport>(serviceReport);
            var response = await RequestService.SendRequest("serviceReports", RequestType.Put, model);
            return response.IsSuccess;
        }

        public async Task<bool> Submit(ServiceReport serviceReport)
        {
            // The flag is set on the caller's object before saving and stays set even when the
            // save fails.
            serviceReport.IsSubmitted = true;
            return await Save(serviceReport);
        }

        public async Task<bool> UnSubmit(int serviceId)
        {
            // POST with no body.
            var response = await RequestService.SendRequest($"serviceReports/{serviceId}/unsubmit", RequestType.Post);
            return response.IsSuccess;
        }

        public async Task<FileUploadResult> UploadPhotos(
            int serviceId, IEnumerable<ImageUploadModel> images, FileUploadType type)
        {
            // The enum's name becomes the last path segment, and UploadImage posts under the field
            // files only if that path contains Pictures. UploadImage never sets ErrorMessage, so
            // it is null here.
            var response = await RequestService.UploadImage($"serviceReports/{serviceId}/{type}", images);

            var uploadResult = new FileUploadResult
            {
                ErrorMessage = response.ErrorMessage,
                StatusCode = response.StatusCode
            };

            if (response.IsSuccess)
            {
                var filePaths = JsonConvert.DeserializeObject<IEnumerable<string>>(response.Data);
                uploadResult.FilePaths = filePaths;
            }

            return uploadResult;
        }

        public async Task<FileUploadResult> DeletePhoto(PhotoRequestModel model)
        {
            // The model travels as the JSON body of the DELETE; on success the reply is read as a
            // list of path strings.
            var response = await RequestService.SendRequest("serviceReports", RequestType.Delete, model);

            var result = new FileUploadResult
            {
                ErrorMessage = response.ErrorMessage,
                StatusCode = response.StatusCode
            };

            if (response.IsSuccess)
            {
                var filePaths = JsonConvert.DeserializeObject<IEnumerable<string>>(response.Data);
                result.FilePaths = filePaths;
            }

            return result;
        }
    }
}
