/*
 * Loads a paged list of order jobs from the order service and tracks which page is shown. The
 * constructor and every load command go through OnLoadJobs, which sets IsBusy, awaits LoadJobs,
 * then clears IsBusy and passes the finished task to ShowFault. LoadJobs sends the page request,
 * then derives TotalPages and sets PageNumber from the server's reply, so the previous and next
 * handlers only adjust PageNumber and reload.
 */
using SYLEMEX.Mobile.Models.ApiRequests.Order;
using SYLEMEX.Mobile.Models.ApiResponses.Order;
using SYLEMEX.Mobile.Services.Interface;
using SYLEMEX.Mobile.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    /// <summary>
    /// Pages through order jobs 20 at a time; PageNumber is 1-based for display while the request
    /// uses a 0-based page.
    /// </summary>
    public class OrderViewModel : BaseViewModel<OrderPage>
    {
        private OrderJobResponseModel _orderJobResponseModel;
        private int _totalPages;
        private int _pageNumber;

        private IOrderService OrderService => DependencyService.Get<IOrderService>();

        public OrderViewModel()
        {
            Title = "Orders";

            LoadOrderCommand = new Command(OnLoadJobs);
            PreviousPageCommand = new Command(OnPreviousPageAsync);
            NextPageCommand = new Command(OnNextPage);
            RefreshCommand = new Command(Refresh);

            // This call is not awaited, so the constructor returns before the first page arrives;
            // PageNumber is still 0 here, which requests page 0.
            OnLoadJobs();
        }

        public OrderJobResponseModel OrderJob
        {
            get => _orderJobResponseModel;
            set => SetProperty(ref _orderJobResponseModel, value);
        }

        public Command LoadOrderCommand { get; }
        public Command PreviousPageCommand { get; }
        public Command NextPageCommand { get; }
        public Command RefreshCommand { get; }
        public int TotalPages { get => _totalPages; set => SetProperty(ref _totalPages, value); }
        public int PageNumber { get => _pageNumber; set => SetProperty(ref _pageNumber, value); }

        private async void OnLoadJobs()
        {
            IsBusy = true;

            await LoadJobs().ContinueWith(t =>
            {
                IsBusy = false;
                ShowFault(t);
            });
        }

        private async Task LoadJobs()
        {
            // The 0 check keeps the first load from sending page -1; otherwise the shown 1-based
            // number is lowered by one, so displayed page 3 requests page 2.
            var response = await OrderService.GetJobs(new OrderFilterModel
            {
                PageNumber = (PageNumber == 0) ? PageNumber : PageNumber - 1,
                PageSize = 20,
            });

            OrderJob = response;

            // Example: 45 records at page size 20 gives ceiling(2.25) = 3 pages; the decimal cast
            // avoids integer division truncating to 2.
            TotalPages = (int)Math.Ceiling((decimal)OrderJob.Jobs.TotalFilteredRecords / OrderJob.Jobs.PageSize);

            if (OrderJob.Jobs.TotalFilteredRecords == 0)
            {
                TotalPages = 0;
                PageNumber = 0;
            }
            else
            {
                // The page is taken from the reply rather than kept from the request, so
                // PageNumber follows whatever page the server reports.
                PageNumber = OrderJob.Jobs.PageNumber + 1;
            }

            NextPageCommand.CanExecute(TotalPages > PageNumber);
            PreviousPageCommand.CanExecute(PageNumber > 1);
        }

        /// <summary>
        /// The bounds are checked here too, because the CanExecute calls above do not disable the
        /// buttons.
        /// </summary>
        private void OnPreviousPageAsync()
        {
            if (PageNumber > 1)
            {
                PageNumber--;
                OnLoadJobs();
            }
        }

        private void OnNextPage()
        {
            if (PageNumber < TotalPages)
            {
                // Example: on page 2 of 3 this makes 3, LoadJobs requests page 2, and a reply for
                // page 2 sets PageNumber back to 3.
                PageNumber++;

                OnLoadJobs();
            }
        }

        private void Refresh()
        {
            OnLoadJobs();
        }
    }
}
