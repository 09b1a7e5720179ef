/*
 * Loads and shows either a submitted invoice, fetched by id, or a preliminary invoice built from a
 * charge filter, and lets the user download it as a PDF or submit the charges as a new invoice.
 * The constructor looks at whether an invoice id was given and uses that to choose which handlers
 * the preview and download commands run. It then starts the preview at once. Each async void
 * handler sets IsBusy, awaits its task and clears IsBusy in a continuation. A reply that is not OK
 * shows an alert and pops the page. Loaded data first has its charge dates rewritten by
 * CorrectInvoiceData and only then is assigned to PreviewInvoiceModels.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.PreliminaryInvoice;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class InvoicePreviewViewModel : BaseViewModel<PreliminaryPreviewPopUp>
    {
        /// <summary>
        /// The expression-bodied getter calls DependencyService.Get on every access rather than
        /// holding one instance.
        /// </summary>
        private IChargesService ChargesService => DependencyService.Get<IChargesService>();
        private ChargeFilterModel ChargeFilterModel;
        /// <summary>
        /// Null in preliminary mode. PreviewInvoice and InvoicePDFPreviewHandler read
        /// InvoiceId.Value, so they are wired up only when an id was given.
        /// </summary>
        private int? InvoiceId;
        private MerchandiserInvoiceFullSeperated _previewInvoiceModels;

        /// <summary>
        /// This constructor assigns none of the commands, so they stay null, IsPreliminary stays
        /// false and nothing is loaded.
        /// </summary>
        public InvoicePreviewViewModel()
        {

        }

        /// <summary>
        /// Private, and run only once, from the end of the constructor.
        /// </summary>
        private Command PreviewCommand { get; }
        public Command DownloadPDFCommand { get; }
        public Command SubmitCommand { get; }

        /// <summary>
        /// Set only in the constructor, and true exactly when no invoice id was passed.
        /// </summary>
        public bool IsPreliminary { get; }

        public MerchandiserInvoiceFullSeperated PreviewInvoiceModels
        {
            get => _previewInvoiceModels;
            set => SetProperty(ref _previewInvoiceModels, value);
        }

        /// <summary>
        /// Whether invoiceId has a value decides the mode: an id of 42 gives the title "Invoice
        /// #42" and the by-id handlers, while null gives the preliminary title and the filter-based
        /// handlers.
        /// </summary>
        public InvoicePreviewViewModel(ChargeFilterModel chargeFilterModel, int? invoiceId)
        {
            if (invoiceId.HasValue)
            {
                IsPreliminary = false;
                Title = string.Format("Invoice #{0}", invoiceId.Value);
            }
            else
            {
                IsPreliminary = true;
                Title = "Invoice (Preliminary)";
            }

            InvoiceId = invoiceId;
            ChargeFilterModel = chargeFilterModel;

            // Submit is wired the same way in both modes and always builds its request from
            // ChargeFilterModel.
            SubmitCommand = new Command(SubmitHandler);

            DownloadPDFCommand = invoiceId.HasValue ?
            new Command(InvoicePDFPreviewHandler) :
            new Command(PreliminaryPDFHandler);

            PreviewCommand = invoiceId.HasValue ?
            new Command(InvoicePreviewHandler) :
            new Command(PreliminaryPreviewHandler);

            // The handler is async void, so the constructor returns without waiting for the
            // preview data.
            PreviewCommand.Execute(null);
        }

        private async void PreliminaryPreviewHandler()
        {
            IsBusy = true;
            // ContinueWith runs whether PreviewPreliminaryInvoice completes or faults, so IsBusy
            // is cleared either way.
            await PreviewPreliminaryInvoice().ContinueWith(_ =>
            {
                IsBusy = false;
            });
        }

        private async void InvoicePreviewHandler()
        {
            IsBusy = true;
            await PreviewInvoice().ContinueWith(_ =>
            {
                IsBusy = false;
            });
        }

        private async Task PreviewInvoice()
        {
            // Only reached in invoice mode, where InvoiceId has a value.
            var response = await ChargesService.GetInvoiceByIdPreview(InvoiceId.Value);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AlertString.Error, response.ErrorMessage, AlertString.Ok);
                // After the error alert the preview page is popped without animation, so the user
                // never sees an empty preview.
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
            else
            {
                // The dates are corrected before the assignment, so the single change notification
                // from SetProperty already carries the rewritten values.
                CorrectInvoiceData(response.Invoices);
                PreviewInvoiceModels = response.Invoices;
            }
        }

        private async Task PreviewPreliminaryInvoice()
        {
            var response = await ChargesService.GetPreliminaryInvoices(ChargeFilterModel);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AlertString.Error, response.ErrorMessage, AlertString.Ok);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
            else
            {
                // Same correction step as the by-id path, since both replies use the same model
                // type.
                CorrectInvoiceData(response.Invoices);
                PreviewInvoiceModels = response.Invoices;
            }
        }

        private async void PreliminaryPDFHandler()
        {
            IsBusy = true;
            await DownloadPreliminaryInvoice().ContinueWith(_ =>
            {
                IsBusy = false;
            });
        }

        private async Task DownloadPreliminaryInvoice()
        {
            var result = await ChargesService.GetPreliminaryPdf(ChargeFilterModel);

            // Only failure is handled here: the alert shows the fixed FileNotFound text, not the
            // service's message.
            if (!result.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AlertString.Error, AlertString.FileNotFound, AlertString.Ok);
                return;
            }
        }

        private async void InvoicePDFPreviewHandler()
        {
            IsBusy = true;
            await DownloadInvoice(InvoiceId.Value).ContinueWith(_ =>
            {
                IsBusy = false;
            });
        }

        private async Task DownloadInvoice(int invoiceId)
        {
            var result = await ChargesService.GetInvoicePdf(invoiceId);

            if (!result.IsSuccess)
            {
                // Unlike the preliminary download, this path logs the service's error message
                // before showing the generic alert.
                await Logger.LogError(result.ErrorMessage);
                await Application.Current.MainPage.DisplayAlert(
                    AlertString.Error, AlertString.FileNotFound, AlertString.Ok);
                return;
            }
        }

        private async void SubmitHandler()
        {
            IsBusy = true;
            // The continuation clears IsBusy first and then passes the finished task to ShowFault.
            await SubmitInvoice().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task SubmitInvoice()
        {
            // A fresh filter is built: dates and job are copied from the stored filter, but
            // MerchandiserId is always the signed-in user's id, whatever the stored filter held.
            var filter = new ChargeFilterModel
            {
                FromDate = ChargeFilterModel.FromDate,
                ToDate = ChargeFilterModel.ToDate,
                MerchandiserId = App.User.Id,
                JobId = ChargeFilterModel.JobId
            };

            var result = await ChargesService.SubmitInvoice(filter);

            // Success here means 201 Created; any other status, even 200 OK, shows the error and
            // keeps the page open.
            if (result.StatusCode != HttpStatusCode.Created)
            {
                await Application.Current.MainPage.DisplayAlert(
                    AlertString.Error, result.ErrorMessage, AlertString.Ok);
                return;
            }

            // The page is popped only after the toast call's task completes, and 3000 is the toast
            // duration in milliseconds.
            await Application.Current.MainPage.DisplayToastAsync($"Invoice with id={result.InvoiceId} was submitted successfully.", 3000);
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Both the Billable and the Miscellaneous lists are walked, and every item is changed in
        /// place.
        /// </summary>
        private void CorrectInvoiceData(MerchandiserInvoiceFullSeperated data)
        {
            foreach (var item in data.Billable)
            {
                SetChargeDate(item);
            }

            foreach (var item in data.Miscellaneous)
            {
                SetChargeDate(item);
            }
        }

        /// <summary>
        /// Chooses the date written back to DateEntered. Take a charge with MiscChargeID = 5,
        /// DateEntered = default and ChargeDate = 3 June: it gets 3 June. With MiscChargeID null,
        /// DateEntered always becomes ChargeDate.
        /// </summary>
        private static void SetChargeDate(MerchandiserInvoiceData charge)
        {
            var chargeDate = charge.MiscChargeID.HasValue ? charge.DateEntered : charge.ChargeDate;

            // For charges without a MiscChargeID, chargeDate already equals ChargeDate, so this
            // fallback changes nothing for them.
            if (chargeDate == default(DateTime))
            {
                chargeDate = charge.ChargeDate;
            }

            charge.DateEntered = chargeDate;
        }
    }
}
