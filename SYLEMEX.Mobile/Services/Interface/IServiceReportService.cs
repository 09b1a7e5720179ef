/*
 * Contract for a service's report: loading it, saving, submitting and unsubmitting it, and
 * uploading or deleting its photos.
 */
using SYLEMEX.Mobile.Models.ApiRequests.ServiceReport;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IServiceReportService
    {
        Task<ServiceReport> GetServiceReport(int serviceId);

        Task<bool> Save(ServiceReport serviceReport);

        Task<bool> Submit(ServiceReport serviceReport);

        Task<bool> UnSubmit(int serviceId);

        /// <summary>
        /// The type argument tells which kind of upload the images belong to.
        /// </summary>
        Task<FileUploadResult> UploadPhotos(int serviceId, IEnumerable<ImageUploadModel> images, FileUploadType type);

        Task<FileUploadResult> DeletePhoto(PhotoRequestModel model);
    }
}
