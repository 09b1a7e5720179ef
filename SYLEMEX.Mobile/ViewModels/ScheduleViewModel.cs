/*
 * Loads one page of the schedule for App.User from the API and exposes it for binding to
 * SchedulePage, together with filter lists, sort choice, date range and paging state. Every
 * command ends in OnLoadSchedule, which sets IsBusy and awaits LoadSchedule. LoadSchedule builds a
 * GetScheduleRequest from the bound properties, sends it through AppApiAccessService, and writes
 * the results back into those same properties. Paging is one-based in the view model but
 * zero-based in the request and response, so the page number is shifted by one on the way out and
 * again on the way back. Filter selections and the sort column persist across loads until the view
 * changes them.
 */
using SYLEMEX.Mobile.Helpers;
using SYLEMEX.Mobile.Models.ApiRequests;
using SYLEMEX.Mobile.Models.Domain;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Views;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class ScheduleViewModel : BaseViewModel<SchedulePage>
    {
        public ScheduleViewModel()
        {
            Title = "My Schedule";
            // The default range spans the current calendar month: FromDate is day 1 and ToDate is
            // one month later minus one day, so in a 30-day month it runs from the 1st to the
            // 30th.
            FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            ToDate = FromDate.AddMonths(1).AddDays(-1);

            LoadScheduleCommand = new Command(OnLoadSchedule);
            PreviousPageCommand = new Command(OnPreviousPageAsync);
            NextPageCommand = new Command(OnNextPage);
            RefreshCommand = new Command(Refresh);

            // Display labels offered for sorting; LoadSchedule maps each one to an API field name,
            // so a label added here without a matching case falls back to the default sort.
            OrderColumns = new List<string>
            {
                "Earliest",
                "Latest",
                "Retailer",
                "Store #",
                "Job #",
                "Limit",
                "Service"
            };
        }

        public Command LoadScheduleCommand { get; }
        public Command PreviousPageCommand { get; }
        public Command NextPageCommand { get; }
        public Command RefreshCommand { get; }

        public ScheduleMode ScheduleMode { get; set; }
        /// <summary>
        /// Enum names as strings for a picker; ScheduleMode itself is a plain auto-property, so
        /// changing it raises no notification and only takes effect on the next load.
        /// </summary>
        public IEnumerable<string> ScheduleModes => Enum.GetNames(typeof(ScheduleMode)).ToList();

        /// <summary>
        /// One-based page shown to the user; it is 0 before the first load and is overwritten from
        /// the response after each successful load that carries metadata.
        /// </summary>
        public int PageNumber
        {
            get => _pageNumber;
            set => SetProperty(ref _pageNumber, value);
        }

        /// <summary>
        /// Sent as the request's page size; TotalPages is computed from the page size the response
        /// reports, not from this value.
        /// </summary>
        public int PageSize { get; set; } = 10;

        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }

        public bool IsFilterExpanded
        {
            get => _isFilterExpanded;
            set => SetProperty(ref _isFilterExpanded, value);
        }

        public bool ColumnSortDesc
        {
            get => _columnSortDesc;
            set => SetProperty(ref _columnSortDesc, value);
        }

        /// <summary>
        /// Schedules that will be displayed in the list.
        /// </summary>
        public IEnumerable<Schedule> Schedule
        {
            get => _schedule;
            set => SetProperty(ref _schedule, value);
        }

        private IEnumerable<Retailer> _retailers;
        private IEnumerable<Job> _jobs;
        private IEnumerable<Store> _stores;
        private IEnumerable<string> _orderColumns;
        private string _selectedOrderColumn;

        private Retailer _selectedRetailer;
        private Job _selectedJob;
        private Store _selectedStore;

        private DateTime _fromDate;
        private DateTime _toDate;
        private IEnumerable<Schedule> _schedule;
        private bool _isFilterExpanded;
        private int _pageNumber;
        private int _totalPages;
        private bool _columnSortDesc;

        #region Data Binding
        public Retailer SelectedRetailer
        {
            get => _selectedRetailer;
            set => SetProperty(ref _selectedRetailer, value);
        }

        public Job SelectedJob
        {
            get => _selectedJob;
            set => SetProperty(ref _selectedJob, value);
        }

        public Store SelectedStore
        {
            get => _selectedStore;
            set => SetProperty(ref _selectedStore, value);
        }

        public string SelectedOrderColumn
        {
            get => _selectedOrderColumn;
            set => SetProperty(ref _selectedOrderColumn, value);
        }

        public IEnumerable<Retailer> Retailers
        {
            get => _retailers;
            set => SetProperty(ref _retailers, value);
        }

        public IEnumerable<Job> Jobs
        {
            get => _jobs;
            set => SetProperty(ref _jobs, value);
        }

        public IEnumerable<Store> Stores
        {
            get => _stores;
            set => SetProperty(ref _stores, value);
        }

        public IEnumerable<string> OrderColumns
        {
            get => _orderColumns;
            set => SetProperty(ref _orderColumns, value);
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
        #endregion

        /// <summary>
        /// Reloads with the current page, filters and sort unchanged; nothing is reset.
        /// </summary>
        private void Refresh()
        {
            OnLoadSchedule();
        }

        /// <summary>
        /// Guarded against moving past the last page: with TotalPages 3 and PageNumber 3 the call
        /// does nothing. The page is incremented before the load, so the request asks for the new
        /// page.
        /// </summary>
        private void OnNextPage()
        {
            if (PageNumber < TotalPages)
            {
                PageNumber++;
                OnLoadSchedule();
            }
        }

        /// <summary>
        /// Keeps PageNumber at 1 or above; from page 2 it steps to 1 and reloads.
        /// </summary>
        private void OnPreviousPageAsync()
        {
            if (PageNumber > 1)
            {
                PageNumber--;
                OnLoadSchedule();
            }
        }

        /// <summary>
        /// async void so it can be bound to a Command; IsBusy is cleared in a continuation, so it
        /// resets even when LoadSchedule faults, and the fault is shown.
        /// </summary>
        private async void OnLoadSchedule()
        {
            IsBusy = true;
            await LoadSchedule().ContinueWith(t => { IsBusy = false; ShowFault(t); });
        }

        private async Task LoadSchedule()
        {
            // Unspecified mode is sent as PendingServices, and PageNumber is shifted to the API's
            // zero-based index, so page 1 is sent as 0.
            var getScheduleRequest = new GetScheduleRequest
            {
                MerchandiserIds = new List<int> { App.User.Id },
                Mode = ScheduleMode == ScheduleMode.Unspecified ? ScheduleMode.PendingServices : ScheduleMode,
                EarliestDate = FromDate,
                LatestDate = ToDate,
                IncludeFilterLists = true,
                PageSize = PageSize,
                PageNumber = PageNumber - 1
            };

            // With no column chosen, sort by earliestDate; the bool in each entry is the slot
            // ColumnSortDesc fills, so the default sends true there.
            if (string.IsNullOrEmpty(SelectedOrderColumn))
            {
                getScheduleRequest.SortOptions = new Dictionary<string, bool>
                {
                    { "earliestDate", true }
                };
            }
            else
            {
                // Maps a display label to an API field name; an unmatched label leaves colName
                // empty and drops to the default sort below.
                string colName = string.Empty;
                switch (_selectedOrderColumn)
                {
                    case "Earliest":
                        colName = "EarliestDate";
                        break;
                    case "Latest":
                        colName = "LatestDate";
                        break;
                    case "Retailer":
                        colName = "RetailerName";
                        break;
                    case "Store #":
                        colName = "StoreNumber";
                        break;
                    case "Job #":
                        colName = "JobNumber";
                        break;
                    case "Limit":
                        colName = "TimeLimit";
                        break;
                    case "Service":
                        colName = "ServiceType";
                        break;
                }

                if (string.IsNullOrEmpty(colName))
                {
                    getScheduleRequest.SortOptions = new Dictionary<string, bool>
                    {
                        { "earliestDate", true }
                    };
                }
                else
                {
                    // The key goes through FirstCharacterToLowerCase, so it lines up with the
                    // lowercase-initial form used for the default key.
                    getScheduleRequest.SortOptions = new Dictionary<string, bool>
                    {
                        { colName.FirstCharacterToLowerCase(), ColumnSortDesc }
                    };
                }
            }

            // Before the first load PageNumber is 0, which becomes -1 after the shift; this clamps
            // it to the first page.
            if (getScheduleRequest.PageNumber == -1)
            {
                getScheduleRequest.PageNumber = 0;
            }

            // Each filter narrows to a single id when something is selected; a null selection
            // leaves the list unset and applies no filter on that field.
            if (SelectedJob != null)
            {
                getScheduleRequest.JobIds = new List<int> { SelectedJob.Id };
            }

            if (SelectedStore != null)
            {
                getScheduleRequest.StoreIds = new List<int> { SelectedStore.Id };
            }

            if (SelectedRetailer != null)
            {
                getScheduleRequest.RetailerIds = new List<int> { SelectedRetailer.Id };
            }

            var response = await AppApiAccessService.GetSchedule(getScheduleRequest);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // On success the payload is always shown, but the filter lists and paging are
                // refreshed only when the response carries Metadata.
                Schedule = response.Payload;
                if (response.Metadata != null)
                {
                    // Metadata maps ids to display values: jobs and retailers are rebuilt from the
                    // pairs, while stores are taken from the values as they stand.
                    Jobs = response.Metadata.Jobs.Select(x => new Job
                    {
                        Id = x.Key,
                        JobNumber = x.Value
                    }).ToList();

                    Retailers = response.Metadata.Retailers.Select(x => new Retailer
                    {
                        Id = x.Key,
                        Code = x.Value
                    }).ToList();

                    Stores = response.Metadata.Stores.Select(x => x.Value).ToList();

                    // Rounds up so that a partial page counts: 23 filtered records at a page size
                    // of 10 gives 2.3, so 3 pages.
                    TotalPages = (int)Math.Ceiling((decimal)response.TotalFilteredRecords / response.PageSize);
                    // No matching records gives 0 pages and page 0. Otherwise the response's
                    // zero-based page is turned back into a one-based one, with -1 treated like 0
                    // so that it maps to page 1.
                    if (TotalPages == 0)
                    {
                        PageNumber = 0;
                    }
                    else
                    {
                        if (response.PageNumber == -1)
                        {
                            PageNumber = response.PageNumber + 2;
                        }
                        else
                        {
                            PageNumber = response.PageNumber + 1;
                        }
                    }
                    NextPageCommand.CanExecute(TotalPages > PageNumber);
                    PreviousPageCommand.CanExecute(PageNumber > 1);
                }
            }
            else
            {
                // Any non-OK status shows a three-second toast and leaves the previous list,
                // filters and paging in place.
                await Application.Current.MainPage.DisplayToastAsync(AlertString.DataLoadFailed, 3000);
            }
        }
    }
}
