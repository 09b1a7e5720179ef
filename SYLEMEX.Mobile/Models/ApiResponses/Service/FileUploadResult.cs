/*
 * Upload response listing the stored file paths, plus the inherited status and error fields.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    public class FileUploadResult : ApiResponseBase
    {
        public IEnumerable<string> FilePaths { get; set; }
    }
}
