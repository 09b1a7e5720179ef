/*
 * Returns an order's ID together with the response base fields.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class OrderResponseModel : ApiResponseBase
    {
        public int OrderId { get; set; }
    }
}
