/*
 * Models a merchandiser's preliminary invoice preview. InvoicePreviewResponseModel wraps
 * MerchandiserInvoiceFullSeperated, which holds one header and two line lists, Billable and
 * Miscellaneous, while MerchandiserInvoiceFull holds the same header with a single Details list.
 * Each line is a MerchandiserInvoiceData, and the header carries the GST percent and the totals.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.PreliminaryInvoice
{
    public class InvoicePreviewResponseModel : ApiResponseBase
    {
        public MerchandiserInvoiceFullSeperated Invoices { get; set; }
    }

    public class MerchandiserInvoiceFullSeperated
    {
        public MerchandiserInvoiceHeader Header { get; set; }
        public IEnumerable<MerchandiserInvoiceData> Billable { get; set; }
        public IEnumerable<MerchandiserInvoiceData> Miscellaneous { get; set; }
    }

    public class MerchandiserInvoiceFull
    {
        public MerchandiserInvoiceHeader Header { get; set; }
        public IEnumerable<MerchandiserInvoiceData> Details { get; set; }
    }

    public class MerchandiserInvoiceData
    {
        public DateTime DateIssued { get; set; }
        public long Status { get; set; }
        public long InvoiceDetailID { get; set; }
        /// <summary>
        /// ServiceID and MiscChargeID are both nullable, so a line can point at a service, at a
        /// miscellaneous charge, or at neither.
        /// </summary>
        public int? ServiceID { get; set; }
        public int? MiscChargeID { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public DateTime ChargeDate { get; set; }
        public DateTime DateEntered { get; set; }
        public decimal? BillableHours { get; set; }
        public decimal? PayrateFlat { get; set; }
        public decimal? PayratePerHour { get; set; }
        /// <summary>
        /// LineGST is a long, while the header's TotalGST is a decimal.
        /// </summary>
        public long LineGST { get; set; }
        public string Comments { get; set; }
        public long BatchNum { get; set; }
        /// <summary>
        /// ApprovalStatus is a plain int here, whereas ChargeModel and MiscCharges use the
        /// ApprovalStatus enum.
        /// </summary>
        public int ApprovalStatus { get; set; }
        public int ChargeID { get; set; }
        public string AllJobs { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Hours is a string, unlike the decimal BillableHours above.
        /// </summary>
        public string Hours { get; set; }
    }

    public class MerchandiserInvoiceHeader
    {
        public string InvoiceNum { get; set; }
        public string EmpFullName { get; set; }
        public int EmployeeID { get; set; }
        public long IssuedByEmpID { get; set; }
        public decimal GSTPercent { get; set; }
        /// <summary>
        /// DateIssued is nullable in the header but not in each MerchandiserInvoiceData line.
        /// </summary>
        public DateTime? DateIssued { get; set; }
        public decimal Subtotal { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalGST { get; set; }
        public decimal TotalBillable { get; set; }
        public decimal TotalMiscellaneous { get; set; }
    }
}
