/*
 * Backs a charges screen. It keeps a date range, an approval-status filter and an optional job,
 * loads recent jobs and matching charges from two services, and opens a preliminary invoice
 * preview for the same range. The constructor sets defaults and then starts both loads without
 * awaiting them, so data arrives after construction. Each load runs through an async void wrapper
 * that sets IsBusy and clears it in a continuation. Filter setters only store values, and charges
 * reload only through LoadChargesCommand or RefreshCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SYLEMEX.Mobile.Converters;
using SYLEMEX.Mobile.Models.ApiRequests.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Charge;
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace SYLEMEX.Mobile.ViewModels
{
    public class ChargesViewModel : BaseViewModel<ChargesPage>
    {
        private DateTime _fromDate;
        private DateTime _toDate;
        private bool _invoiceIsExpanded;
        private IEnumerable<CompletedServicesModel> _jobs;
        private JobWrapper _selectedJob;
        private ApprovalStatus _selectedStatus;
        private MerchandiserInvoiceCharges _charges;

        private IChargesService ChargesService => DependencyService.Get<IChargesService>();
        private IJobService JobService => DependencyService.Get<IJobService>();

        public ChargesViewModel()
        {
            Title = "Charges";
            
            InvoiceIsExpanded = false;

            // Starts on the first day of the month two months back; adding three months and
            // subtracting a day ends on the last day of the current month, three whole months.
            FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
            ToDate = FromDate.AddMonths(3).AddDays(-1);
            SelectedStatus = ApprovalStatus.AllCharges;
            
            PreliminaryButtonCommand = new Command(PreliminaryButtonHandler);
            LoadChargesCommand = new Command(OnLoadCharges);
            RefreshCommand = new Command(Refresh);
            
            // Both loads run at once and share IsBusy, so whichever finishes first clears it while
            // the other may still be running.
            OnLoadRecentJobs();
            OnLoadCharges();
        }

        private async void PreliminaryButtonHandler()
        {
            IsBusy = true;
            // ContinueWith runs whether the task succeeds or faults, so IsBusy is cleared either
            // way, and a fault is shown.
            await PreliminaryButton().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task PreliminaryButton()
        {
            var preliminary = new PreliminaryPreviewPopUp();
            // Carries the same range and job plus the signed-in user's id; a null App.User throws
            // here, which faults the task for ShowFault. JobId stays null when no job, or a job
            // without OriginalJob, is selected.
            var invoicePreview = new InvoicePreviewViewModel(new ChargeFilterModel
            {
                FromDate = FromDate,
                ToDate = ToDate,
                MerchandiserId = App.User.Id,
                JobId = _selectedJob?.OriginalJob?.Id
            }, null);
            preliminary.BindingContext = invoicePreview;

            await Application.Current.MainPage.Navigation.PushAsync(preliminary);
        }

        public Command PreliminaryCommand { get; }
        public Command PreliminaryButtonCommand { get; }
        public Command LoadChargesCommand { get; }
        public Command RefreshCommand { get; }

        public MerchandiserInvoiceCharges Charges
        {
            get => _charges;
            set => SetProperty(ref _charges, value);
        }

        public JobWrapper SelectedJob
        {
            get => _selectedJob;
            set => SetProperty(ref _selectedJob, value);
        }

        public ApprovalStatus SelectedStatus
        {
            get => _selectedStatus;
            set => SetProperty(ref _selectedStatus, value);
        }

        public IEnumerable<CompletedServicesModel> Jobs
        {
            get => _jobs;
            set => SetProperty(ref _jobs, value);
        }

        /// <summary>
        /// Names of ApprovalStatus, rebuilt on each read, ordered by the enum's underlying values.
        /// </summary>
        public IEnumerable<string> Statuses => Enum.GetNames(typeof(ApprovalStatus)).ToList();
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

        private async void OnLoadRecentJobs()
        {
            IsBusy = true;
            // No scheduler is passed, so this continuation runs on TaskScheduler.Current rather
            // than the captured context that the charges load uses.
            await LoadRecentJobs().ContinueWith(t =>
            {
                IsBusy = false; 
            });
        }

        private async void OnLoadCharges()
        {
            IsBusy = true;
            // Posted to the synchronization context captured here; the invoice section collapses
            // after every load, whether it succeeded or not.
            await LoadCharges().ContinueWith(t =>
            {
                InvoiceIsExpanded = false;
                IsBusy = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Reloads only charges; recent jobs are fetched once, from the constructor.
        /// </summary>
        private void Refresh()
        {
            OnLoadCharges();
        }

        private async Task LoadRecentJobs()
        {
            try
            {
                var response = await JobService.GetRecentJobs();
                
                // Any other status leaves the earlier Jobs in place.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Jobs = response.Jobs;
                }
            }
            catch (Exception e)
            {
                await Logger.LogException(e, AlertString.SomethingWentWrong);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
        }

        private async Task LoadCharges()
        {
            try
            {
                // Reads the filter at call time, so a changed range, status or job takes effect on
                // the next load.
                ChargeResponseModel response = await ChargesService.GetCharges(new ChargeFilterModel
                {
                    FromDate = FromDate,
                    ToDate = ToDate,
                    Status = _selectedStatus,
                    JobId = _selectedJob?.OriginalJob?.Id
                });
                
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Charges = new MerchandiserInvoiceCharges
                    {
                        Charges = response.Charges.Charges,
                        MiscCharges = response.Charges.MiscCharges
                    };
                }
                else
                {
                    // A non-OK answer still replaces Charges, with null lists, so charges from an
                    // earlier filter are dropped.
                    Charges = new MerchandiserInvoiceCharges
                    {
                        Charges = null,
                        MiscCharges = null
                    };
                }
            }
            catch (Exception e)
            {
                await Logger.LogException(e, AlertString.SomethingWentWrong);
                await Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok);
            }
        }
    }
}
