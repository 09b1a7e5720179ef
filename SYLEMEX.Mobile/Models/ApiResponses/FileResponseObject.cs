/*
 * Binary API result: the raw bytes in Data, a success flag, and the inherited status fields.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses
{
    public class FileResponseObject : ApiResponseBase
    {
        public byte[] Data { get; set; }
        public bool IsSuccess { get; set; }
    }

}
