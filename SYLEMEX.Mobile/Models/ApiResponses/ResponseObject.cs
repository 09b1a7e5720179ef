/*
 * Text counterpart of FileResponseObject: Data holds the body as a string, with a success flag.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses
{
    public class ResponseObject : ApiResponseBase
    {
        public string Data { get; set; }
        public bool IsSuccess { get; set; }
    }
}
