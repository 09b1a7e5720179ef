/*
 * Shows the signed-in user's invoices for a date window and an optional job, and loads recent jobs
 * for the user to pick from. The constructor sets a three-month window starting on the first day
 * of the month two months back. It then starts the invoice load and the job load without awaiting
 * either. Both handlers set and clear the shared IsBusy flag, so the first load to finish clears
 * it. LoadInvoicesCommand rebuilds its filter from FromDate, ToDate and SelectedJob each time it
 * runs, and exceptions from either load are logged and shown as a generic alert.
 */
using SYLEMEX.Mobile.Converters;
using SYLEMEX.Mobile.Models.ApiRequests.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using SYLEMEX.Mobile.Models.ApiResponses.Invoice;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class InvoicesViewModel : BaseViewModel<InvoicesPage>
    {
        /// <summary>
        /// Resolved through DependencyService on every access.
        /// </summary>
        private IChargesService ChargesService => DependencyService.Get<IChargesService>();
        private IJobService JobService => DependencyService.Get<IJobService>();
        private IEnumerable<InvoiceModel> _invoices;
        private DateTime _fromDate;
        private DateTime _toDate;
        private bool _invoiceIsExpanded;
        private IEnumerable<CompletedServicesModel> _jobs;
        /// <summary>
        /// Null means no job filter, because LoadInvoices then sends a null JobId.
        /// </summary>
        private JobWrapper _selectedJob;

        public Command LoadInvoicesCommand { get; }

        public JobWrapper SelectedJob
        {
            get => _selectedJob;
            set => SetProperty(ref _selectedJob, value);
        }

        public IEnumerable<CompletedServicesModel> Jobs
        {
            get => _jobs;
            set => SetProperty(ref _jobs, value);
        }

        public IEnumerable<InvoiceModel> Invoices
        {
            get => _invoices;
            set => SetProperty(ref _invoices, value);
        }

        public DateTime FromDate
        {
            get => _fromDate;
            set => SetProperty(ref _fromDate, value);
        }

        public DateTime ToDate
        {
            get => _toDate;
            set => SetProperty(ref _toDate, value);
        }

        public bool InvoiceIsExpanded
        {
            get => _invoiceIsExpanded;
            set => SetProperty(ref _invoiceIsExpanded, value);
        }

        public InvoicesViewModel()
        {
            Title = "Invoices";

            // First day of the month two months back: on 15 May this gives 1 March.
            FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
            // Three whole months ending on the last day of the current month: three months are
            // added to FromDate and a day taken off, so 1 March gives 31 May and 1 November gives
            // 31 January.
            ToDate = FromDate.AddMonths(3).AddDays(-1);

            // The same handler that the constructor calls directly, so a refresh uses whatever
            // dates and job are current at that moment.
            LoadInvoicesCommand = new Command(OnLoadInvoices);

            // Not awaited: OnLoadRecentJobs below starts while the invoices are still loading.
            OnLoadInvoices();

            OnLoadRecentJobs();
        }

        private async void OnLoadRecentJobs()
        {
            IsBusy = true;
            await LoadRecentJobs().ContinueWith(t =>
            {
                IsBusy = false;
            });
        }

        private async Task LoadRecentJobs()
        {
            try
            {
                var result = await JobService.GetRecentJobs();
                // A reply that is not OK leaves Jobs unchanged and shows nothing; only an
                // exception leads to an alert.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    Jobs = result.Jobs;
                }
            }
            catch (Exception ex)
            {
                await Logger.LogException(ex);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
        }

        private async void OnLoadInvoices()
        {
            IsBusy = true;
            await LoadInvoices().ContinueWith(t =>
            {
                IsBusy = false;
                // Every invoice load, including one that failed, collapses the expanded state.
                InvoiceIsExpanded = false;
            });
        }

        private async Task LoadInvoices()
        {
            try
            {
                var filter = new ChargeFilterModel
                {
                    FromDate = FromDate,
                    ToDate = ToDate,
                    JobId = SelectedJob?.OriginalJob?.Id,
                    MerchandiserId = App.User.Id,
                    Status = ApprovalStatus.AllCharges
                };

                var result = await ChargesService.GetInvoices(filter);

                // On a reply that is not OK the error is logged and shown, and the previous
                // Invoices list stays in place.
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    await Logger.LogError(result.ErrorMessage);
                    await Application.Current.MainPage.DisplayAlert(
                        AlertString.Error, result.ErrorMessage, AlertString.Ok);
                    return;
                }

                Invoices = result.Invoices;
            }
            catch (Exception ex)
            {
                await Logger.LogException(ex);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
        }
    }
}
