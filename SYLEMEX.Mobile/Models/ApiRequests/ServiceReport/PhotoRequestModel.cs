/*
 * Pairs a service ID with a photo path for a request.
 */
namespace SYLEMEX.Mobile.Models.ApiRequests.ServiceReport
{
    public class PhotoRequestModel
    {
        public int ServiceId { get; set; }
        public string Path { get; set; }
    }
}
