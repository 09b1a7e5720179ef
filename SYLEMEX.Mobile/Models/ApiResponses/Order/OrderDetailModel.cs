/*
 * One product line of an order, placed by planogram layout and slot number, with UPC, title, item
 * code, category, cost, retail price, quantity and a Succession value; OrderDetailResponseModel
 * returns a sequence of them.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Order
{
    public class OrderDetailModel
    {
        public long OrderDetailId { get; set; }
        /// <summary>
        /// OrderId is an int here, while OrderHeaderResponseModel and OrderSubmitModel hold OrderId
        /// as a long.
        /// </summary>
        public int OrderId { get; set; }
        public int PlanogramLayoutId { get; set; }
        public DateTime DateEntered { get; set; }
        public int EnteredByEmpId { get; set; }
        public string Category { get; set; }
        public string UPC { get; set; }
        public string Title { get; set; }
        public decimal Cost { get; set; }
        public decimal Retail { get; set; }
        public int Quantity { get; set; }
        public int Succession { get; set; }
        public string ItemCode { get; set; }
        public string SlotNumber { get; set; }
    }

    public class OrderDetailResponseModel : ApiResponseBase
    {
        public IEnumerable<OrderDetailModel> OrderDetail { get; set; }
    }
}
