/*
 * Wraps the merchandiser invoicing endpoints. Each method sends a request through the request
 * service, parses the JSON body only when the response reports success, and copies the status code
 * and error message into a result model, so callers check the status rather than catch exceptions.
 * Invoice preview and preliminary responses are parsed as a full invoice and then mapped with
 * AutoMapper into the separated form. The two PDF methods download bytes, make sure storage-write
 * permission is granted, and then hand the bytes to the file service provider to save and open. A
 * failure at either step is reported by changing IsSuccess and StatusCode on the download response
 * that is returned.
 */
using AutoMapper;
using SYLEMEX.Mobile.Models.ApiRequests.Charge;
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Invoice;
using SYLEMEX.Mobile.Models.ApiResponses.PreliminaryInvoice;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class ChargesService : IChargesService
    {
        /// <summary>
        /// These dependencies are looked up in DependencyService on every access and not held in
        /// fields, so each call uses whatever implementation is registered at that moment.
        /// </summary>
        private IMapper Mapper => DependencyService.Get<IMapper>();
        private IRequestService RequestService => DependencyService.Get<IRequestService>();
        private IFileServiceProvider FileServiceProvider => DependencyService.Get<IFileServiceProvider>();
        public async Task<ChargeResponseModel> GetCharges(ChargeFilterModel filter)
        {
            ResponseObject response = await RequestService.SendRequest("merchandiserInvoicing/charges", RequestType.Get, filter);

            // This stays null on failure, so callers must check StatusCode or ErrorMessage before
            // they read Charges.
            MerchandiserInvoiceCharges charges = null;

            if (response.IsSuccess)
            {
                charges = JsonConvert.DeserializeObject<MerchandiserInvoiceCharges>(response.Data);
            }

            return new ChargeResponseModel { Charges = charges, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }

        public async Task<InvoiceResponseModel> GetInvoices(ChargeFilterModel filter)
        {
            ResponseObject response = await RequestService.SendRequest("merchandiserInvoicing/invoices", RequestType.Get, filter);

            // This stays null on failure. When the request succeeds, the body must be a JSON array
            // of invoices.
            IEnumerable<InvoiceModel> invoices = null;

            if (response.IsSuccess)
            {
                invoices = JsonConvert.DeserializeObject<IEnumerable<InvoiceModel>>(response.Data);
            }

            return new InvoiceResponseModel { Invoices = invoices, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }

        public async Task<InvoicePreviewResponseModel> GetInvoiceByIdPreview(int invoiceId)
        {
            ResponseObject response = await RequestService.SendRequest($"merchandiserInvoicing/invoices/{invoiceId}/preview", RequestType.Get);

            MerchandiserInvoiceFullSeperated invoices = null;

            if (response.IsSuccess)
            {
                // The body is parsed as MerchandiserInvoiceFull and then reshaped by the mapper,
                // so a mapping from MerchandiserInvoiceFull to MerchandiserInvoiceFullSeperated
                // must be registered in the IMapper.
                invoices = Mapper.Map<MerchandiserInvoiceFullSeperated>(JsonConvert.DeserializeObject<MerchandiserInvoiceFull>(response.Data));
            }

            return new InvoicePreviewResponseModel { Invoices = invoices, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }

        public async Task<InvoicePreviewResponseModel> GetPreliminaryInvoices(ChargeFilterModel filter)
        {
            // This returns the same separated model as the single-invoice preview, but it is built
            // from the filter instead of an invoice id.
            ResponseObject response = await RequestService.SendRequest($"merchandiserInvoicing/preliminary/invoices", RequestType.Get, filter);

            MerchandiserInvoiceFullSeperated invoices = null;

            if (response.IsSuccess)
            {
                invoices = Mapper.Map<MerchandiserInvoiceFullSeperated>(JsonConvert.DeserializeObject<MerchandiserInvoiceFull>(response.Data));
            }

            return new InvoicePreviewResponseModel { Invoices = invoices, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }

        public async Task<FileResponseObject> GetPreliminaryPdf(ChargeFilterModel filter)
        {
            FileResponseObject response = await RequestService.DownloadFile("merchandiserInvoicing/preliminary", filter);

            if (response.IsSuccess)
            {
                // The status is checked first and the user is prompted only when permission is not
                // already granted.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                // Permission can still be refused after the prompt. In that case the user sees an
                // alert, and MethodNotAllowed marks the refusal, which keeps it apart from a save
                // failure (BadRequest) further down.
                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.StoragePermissionDenied, AlertString.Ok);
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.MethodNotAllowed;

                    return response;
                }

                // The file name is fixed, and the provider opens files with FileMode.Create, so
                // each preliminary download replaces the previous file.
                bool result = await FileServiceProvider.SaveAndOpenFile("preliminary.pdf", response.Data);
                if (!result)
                {
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.BadRequest;
                }
            }

            return response;
        }

        public async Task<FileResponseObject> GetInvoicePdf(int id)
        {
            FileResponseObject response = await RequestService.DownloadFile($"merchandiserInvoicing/invoices/{id}");

            if (response.IsSuccess)
            {
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.StoragePermissionDenied, AlertString.Ok);
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.MethodNotAllowed;

                    return response;
                }

                // The file name embeds the id. For example, id 42 gives "Invoice_42.pdf", so
                // downloading the same invoice again overwrites that file.
                bool result = await FileServiceProvider.SaveAndOpenFile($"Invoice_{id}.pdf", response.Data);
                if (!result)
                {
                    response.IsSuccess = false;
                    response.StatusCode = HttpStatusCode.BadRequest;
                }
            }

            return response;
        }

        public async Task<SubmitInvoiceResponseModel> SubmitInvoice(ChargeFilterModel filter)
        {
            ResponseObject response = await RequestService.SendRequest("merchandiserInvoicing/invoices", RequestType.Post, filter);

            // Zero is returned as the InvoiceId when submission fails, and the failure details are
            // carried in StatusCode and ErrorMessage.
            int invoiceId = 0;

            if (response.IsSuccess)
            {
                // Only InvoiceId is taken from the parsed body. The status and error on the
                // returned model always come from the transport response.
                invoiceId = JsonConvert.DeserializeObject<SubmitInvoiceResponseModel>(response.Data).InvoiceId;
            }

            return new SubmitInvoiceResponseModel { InvoiceId = invoiceId, StatusCode = response.StatusCode, ErrorMessage = response.ErrorMessage };
        }
    }
}
