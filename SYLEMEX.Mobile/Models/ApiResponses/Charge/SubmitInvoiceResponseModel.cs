/*
 * Returns the ID of a submitted invoice together with the response base fields.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Charge
{
    public class SubmitInvoiceResponseModel : ApiResponseBase
    {
        public int InvoiceId { get; set; }
    }
}
