/*
 * Holds the HTTP status and error text that the API response types below inherit.
 */
using System.Net;

namespace SYLEMEX.Mobile.Models.ApiResponses
{
    public class ApiResponseBase
    {
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }
    }

}
