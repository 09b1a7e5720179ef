/*
 * Contract for fetching charges, invoices and preliminary invoices by a ChargeFilterModel,
 * downloading invoice or preliminary PDFs as FileResponseObject, and submitting an invoice.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Charge;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Invoice;
using SYLEMEX.Mobile.Models.ApiResponses.PreliminaryInvoice;
using SYLEMEX.Mobile.Models.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IChargesService
    {
        Task<ChargeResponseModel> GetCharges(ChargeFilterModel filter);

        Task<InvoiceResponseModel> GetInvoices(ChargeFilterModel filter);

        Task<InvoicePreviewResponseModel> GetInvoiceByIdPreview(int invoiceId);

        /// <summary>
        /// Returns the same preview model that GetInvoiceByIdPreview returns for a single invoice.
        /// </summary>
        Task<InvoicePreviewResponseModel> GetPreliminaryInvoices(ChargeFilterModel filter);

        Task<FileResponseObject> GetPreliminaryPdf(ChargeFilterModel filter);

        Task<FileResponseObject> GetInvoicePdf(int id);

        Task<SubmitInvoiceResponseModel> SubmitInvoice(ChargeFilterModel filter);
    }
}
