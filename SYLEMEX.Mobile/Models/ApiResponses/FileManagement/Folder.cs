/*
 * A folder with ID, full name and parent ID; SubFolders nests Folder within itself, so a response
 * can form a tree.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.FileManagement
{
    public class Folder : ApiResponseBase
    {
        public int FolderId { get; set; }
        public string FullName { get; set; }
        public int ParentId { get; set; }
        public IEnumerable<Folder> SubFolders { get; set; }
    }
}
