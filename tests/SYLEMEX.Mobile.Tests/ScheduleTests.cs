/*
 * Checks the dashboard week view, the schedule list with its filters and sort, and a service's
 * confirmation against the Store's services for merchandiser 1001. Several tests edit Store
 * records before signing in, so the first load already reflects the change. Rows are found by
 * their leading day and month. OpenService5004 signs in and walks the schedule filter to one
 * service's info page, which the confirmation tests then edit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using SYLEMEX.Mobile.Services.Interface;
using Xamarin.Forms;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class ScheduleTests
    {
        /// <summary>
        /// Monday of this week: DayOfWeek counts from Sunday as 0, so (day + 6) % 7 is the number
        /// of days since Monday; Sunday gives 6 and Wednesday gives 2.
        /// </summary>
        private static readonly DateTime Monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        /// <summary>
        /// Schedule rows start with a one- or two-digit day, a three-letter month and a column
        /// separator, as in "5 Mar | ".
        /// </summary>
        private static string[] Rows(string screen) =>
            screen.Split('\n').Where(l => Regex.IsMatch(l, @"^\d{1,2} \w{3} \| ")).ToArray();

        // Service 5004: job J24-1001 at Walmart store 1077, trait 16, confirmed with a date.
        private static string OpenService5004(Session session)
        {
            // Signs in itself, so callers must not sign in first.
            session.SignIn();
            return session.Do("flyout", "tap Schedule", "wait", "tap Filter",
                "pick Job: = J24-1001", "pick Store: = 1077 - Walmart", "tap Load", "wait", "tap J24-1001", "wait");
        }

        [Fact]
        public void TheDashboardCountsTheNoticesAndPagesTheWeek()
        {
            using (var session = new Session())
            {
                // The expected counts are taken from the store before signing in, over this
                // merchandiser's unsubmitted services.
                var open = session.Store.Services.Where(s => s.MerchandiserId == 1001 && !s.IsSubmitted).ToList();
                var screen = session.SignIn();
                Assert.Contains($"Unconfirmed (Services: {open.Count(s => s.Confirmation == null)})", screen);
                Assert.Contains($"Saved but not Submitted (Services: {open.Count(s => s.IsSaved)})", screen);
                Assert.Contains($"Confirmed without date (Services: {open.Count(s => s.Confirmation is { EstimatedDate: null })})", screen);
                // The week runs Monday to Sunday; Next moves it on by seven days, and the day
                // headers show the month and the day with no leading zero.
                Assert.Contains($"{Monday:yyyy-MM-dd} to {Monday.AddDays(6):yyyy-MM-dd}", screen);

                screen = session.Do("tap Next", "wait");
                Assert.Contains($"{Monday.AddDays(7):yyyy-MM-dd} to {Monday.AddDays(13):yyyy-MM-dd}", screen);
                Assert.Contains($"Sun  {Monday.AddDays(13):MMM}-{Monday.AddDays(13).Day}", screen);
                Assert.Contains($"{Monday:yyyy-MM-dd} to", session.Do("tap Previous", "wait"));
            }
        }

        [Fact]
        public void AConfirmedServiceFallsOnItsEstimatedDayElseOnItsEarliestDay()
        {
            using (var session = new Session())
            {
                var mine = session.Store.Services.Where(s => s.MerchandiserId == 1001 && !s.IsSubmitted).ToList();
                // All confirmations are cleared, so only the two set here can place a service on
                // the week.
                mine.ForEach(s => s.Confirmation = null);
                mine[0].EarliestDate = Monday;
                mine[0].LatestDate = Monday.AddDays(6);
                mine[0].Confirmation = new ApiServer.Confirmation { Id = 1, EstimatedDate = Monday.AddDays(2) };
                mine[1].EarliestDate = Monday.AddDays(4);
                // The second service is confirmed with no date, so it falls on its earliest day,
                // Friday.
                mine[1].Confirmation = new ApiServer.Confirmation { Id = 2 };

                var screen = session.SignIn();
                // Splitting before each day header leaves the text above Monday in days[0], so
                // days[1] is Monday, days[3] Wednesday and days[5] Friday. Each day's count is the
                // first number after a separator.
                var days = Regex.Split(screen, @"\n(?=(?:Mon|Tue|Wed|Thu|Fri|Sat|Sun)  )");
                Assert.Equal(new[] { 0, 0, 1, 0, 1, 0, 0 }, days.Skip(1).Select(d => int.Parse(Regex.Match(d, @"\| (\d+)").Groups[1].Value)));
                Assert.Contains($"Store: {session.Store.Stores.First(l => l.Id == mine[0].StoreId).StoreNumber}", days[3]);
                Assert.Contains($"Store: {session.Store.Stores.First(l => l.Id == mine[1].StoreId).StoreNumber}", days[5]);
            }
        }

        [Fact]
        public void TheScheduleIsPagedAndFiltered()
        {
            using (var session = new Session())
            {
                var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // Counts this merchandiser's open services whose date span overlaps the current
                // month.
                var count = session.Store.Services.Count(s => s.MerchandiserId == 1001 && !s.IsSubmitted
                    && s.LatestDate >= first && s.EarliestDate <= first.AddMonths(1).AddDays(-1));
                session.SignIn();

                var screen = session.Do("flyout", "tap Schedule", "wait");
                Assert.Contains("Page: 1 of 2", screen);
                // Ten rows fit a page, so "Page 2 of 2" needs a count between 11 and 20.
                Assert.Equal(10, Rows(screen).Length);
                screen = session.Do("tap >", "wait");
                Assert.Contains("Page: 2 of 2", screen);
                Assert.Equal(count - 10, Rows(screen).Length);
                Assert.Contains("Page: 1 of 2", session.Do("tap <", "wait"));

                // A single retailer fits on one page, and every row belongs to it.
                screen = session.Do("tap Filter", "pick Retailer: = WMT", "tap Load", "wait");
                Assert.Contains("Page: 1 of 1", screen);
                Assert.All(Rows(screen), r => Assert.Contains("| Walmart |", r));
                // Submitted mode lists this month's submitted services instead.
                screen = session.Do("pick Mode: = Submitted", "tap Load", "wait");
                Assert.Equal(session.Store.Services.Count(s => s.MerchandiserId == 1001 && s.IsSubmitted
                    && s.LatestDate >= first && s.EarliestDate <= first.AddMonths(1).AddDays(-1)), Rows(screen).Length);
            }
        }

        [Fact]
        public void TheSortColumnSortsOnTheServerInTheChosenDirection()
        {
            using (var session = new Session())
            {
                session.SignIn();
                session.Do("flyout", "tap Schedule", "wait", "tap Filter");
                // The fourth field of each row is the store number; int.Parse accepts the spaces
                // around it.
                var stores = Rows(session.Do("pick Order: = Store #", "tap Load", "wait")).Select(r => int.Parse(r.Split('|')[3])).ToList();
                Assert.Equal(stores.OrderBy(n => n), stores);
                stores = Rows(session.Do("check Desc:", "tap Load", "wait")).Select(r => int.Parse(r.Split('|')[3])).ToList();
                Assert.Equal(stores.OrderByDescending(n => n), stores);
            }
        }

        [Fact]
        public void ServiceInfoShowsTheServiceItsTraitAndItsConfirmation()
        {
            using (var session = new Session())
            {
                var estimate = session.Store.Services.First(s => s.Id == 5004).Confirmation.EstimatedDate.Value;
                var screen = OpenService5004(session);
                Assert.Contains("# Service Info", screen);
                Assert.Contains("Store: 1077 Walmart", screen);
                Assert.Contains("Trait: 16 ft.", screen);
                Assert.Contains($"Confirmation: {estimate:yyyy-MM-dd}", screen);
            }
        }

        [Fact]
        public void AConfirmationIsChangedMadeWithoutDateAndDeleted()
        {
            using (var session = new Session())
            {
                var service = session.Store.Services.First(s => s.Id == 5004);
                // Picks whichever of the service's earliest and latest dates differs from the
                // current estimate, so saving is a real change.
                var date = service.Confirmation.EstimatedDate.Value == service.LatestDate ? service.EarliestDate : service.LatestDate;
                OpenService5004(session);

                var screen = session.Do("tap Edit", $"date x = {date:yyyy-MM-dd}", "tap Save", "wait");
                Assert.Contains("** alert: Success | Service confirmed with date.", screen);
                Assert.Contains($"Confirmation: {date:yyyy-MM-dd}", screen);
                Assert.Equal(date, service.Confirmation.EstimatedDate);

                // Clearing the date keeps the confirmation but removes its estimated date.
                screen = session.Do("answer OK", "tap Edit", "tap ( )", "tap Save", "wait");
                Assert.Contains("Confirmation: No Date", screen);
                Assert.Null(service.Confirmation.EstimatedDate);

                // Deleting removes the confirmation from the stored service.
                screen = session.Do("answer OK", "tap Edit", "tap Delete", "wait", "answer OK");
                Assert.Contains("Confirmation: To be Confirmed", screen);
                Assert.Null(service.Confirmation);
            }
        }

        [Fact]
        public void AConfirmationDateStaysWithinTheServiceDates()
        {
            using (var session = new Session())
            {
                var service = session.Store.Services.First(s => s.Id == 5004);
                service.Confirmation = null;
                OpenService5004(session);

                // Saving with no date is refused, and nothing is stored.
                var screen = session.Do("tap Edit", "tap Save");
                Assert.Contains("Date field is required", screen);
                Assert.Null(service.Confirmation);

                // A date five days past the service's latest date is saved as the latest date.
                screen = session.Do($"date x = {service.LatestDate.AddDays(5):yyyy-MM-dd}", "tap Save", "wait", "answer OK");
                Assert.Contains($"Confirmation: {service.LatestDate:yyyy-MM-dd}", screen);
                Assert.Equal(service.LatestDate, service.Confirmation.EstimatedDate);
            }
        }

        [Fact]
        public void TheUnusedPublicCallsAnswerFromTheStore()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var api = DependencyService.Get<IApiAccessService>();
                // The API calls return the store's retailers, jobs and stores in the same order,
                // with store numbers as text.
                Assert.Equal(session.Store.Retailers.Select(r => r.Code), api.GetRetailers().Result.Select(r => r.Code));
                Assert.Equal(session.Store.Jobs.Select(j => j.JobNumber), api.GetJobs().Result.Select(j => j.JobNumber));
                Assert.Equal(session.Store.Stores.Select(l => l.StoreNumber.ToString()), api.GetStores().Result.Select(s => s.StoreNumber));

                // The Pending summary counts the merchandiser's unsubmitted services, and there
                // are as many reassignments with status code 0 as there are summaries.
                var summaries = DependencyService.Get<IDashboardService>().GetScheduleSummaries().Result.ToList();
                Assert.Equal(session.Store.Services.Count(s => s.MerchandiserId == 1001 && !s.IsSubmitted),
                    summaries.Single(s => s.Category == "Pending").NumberOfServices);
                Assert.Equal(summaries.Count, DependencyService.Get<IScheduleService>().GetScheduleReassignments().Result.Count(r => r.StatusCode == 0));
            }
        }
    }
}
