/*
 * Identifies an order to submit by service, order and planogram, with a no-count flag.
 */
namespace SYLEMEX.Mobile.Models.ApiRequests.Order
{
    public class OrderSubmitModel
    {
        public int ServiceId { get; set; }
        public long OrderId { get; set; }
        public int PlanogramId { get; set; }
        public bool NoCountNeeded { get; set; }
    }
}
