/*
 * InvoiceModel gives one invoice's ID, number, issue date, employee name, amount and batch number;
 * InvoiceResponseModel returns a sequence of them together with the response base fields.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.Invoice
{
    public class InvoiceModel
    {
        public int InvoiceId { get; set; }
        public string InvoiceNum { get; set; }
        public DateTime DateIssued { get; set; }
        public string EmpFullname { get; set; }
        public decimal Amount { get; set; }
        public int BatchNum { get; set; }
    }

    public class InvoiceResponseModel : ApiResponseBase
    {
        public IEnumerable<InvoiceModel> Invoices { get; set; }
    }
}
