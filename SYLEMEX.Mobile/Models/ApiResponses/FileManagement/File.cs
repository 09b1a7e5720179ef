/*
 * Describes one stored file: its ID, name, containing folder ID and upload time.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.FileManagement
{
    public class File : ApiResponseBase
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public int FolderId { get; set; }
        public DateTime UploadDate { get; set; }
    }
}
