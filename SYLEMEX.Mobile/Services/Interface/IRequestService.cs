/*
 * Contract for the generic server calls the other services build on: JSON-style requests, file
 * downloads, and image uploads.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IRequestService
    {
        /// <summary>
        /// Only uriPart is required. The request type defaults to Get, with no body and no custom
        /// error message.
        /// </summary>
        Task<ResponseObject> SendRequest(string uriPart, RequestType requestType = RequestType.Get, object contentObj = null, string errorMessage = null);

        Task<FileResponseObject> DownloadFile(string uriPart, object contentObj = null, string errorMessage = null);

        /// <summary>
        /// Uploads one stream under a given file name; UploadImage sends a batch of models.
        /// </summary>
        Task<ResponseObject> UploadImageAsyncV2(string uriPart, Stream image, string fileName);

        Task<ResponseObject> UploadImage(string uriPart, IEnumerable<ImageUploadModel> images);
    }
}
