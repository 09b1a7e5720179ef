/*
 * One order line: order, service, planogram, UPC and quantity, plus an IsDelete flag.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class OrderModel
    {
        public int OrderId { get; set; }
        public int ServiceId { get; set; }
        public int PlanogramId { get; set; }
        public string Upc { get; set; }
        public int Quantity { get; set; }
        public bool IsDelete { get; set; }
    }
}
