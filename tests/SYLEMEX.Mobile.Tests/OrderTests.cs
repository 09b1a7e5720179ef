/*
 * Exercises the order screens: the paged job list, and entering, updating and deleting order lines
 * by UPC. It also covers the barcode scanner and its settings, and submitting orders. Tests sign
 * in, drive the app with text commands, then read the session's Store to see what was saved; Lines
 * renders one order's lines in their stored order. Scanner settings are read back from
 * SecureStorage, and one test restarts the session to show they are kept.
 */
using System.Linq;
using System.Net;
using SYLEMEX.Mobile.Services.Implementation;
using Xamarin.Essentials;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// Counts list rows by the job number each row prints after a column separator.
        /// </summary>
        private static int Rows(string screen) => screen.Split('\n').Count(l => l.Contains(" | J24-"));

        /// <summary>
        /// Renders the lines of a service's single order as UPC x quantity, comma-separated, e.g.
        /// "064120000500x3,064120000104x5"; Single throws if the service has no order or more than
        /// one.
        /// </summary>
        private static string Lines(Session session, int serviceId) =>
            string.Join(",", session.Store.Orders.Single(o => o.ServiceId == serviceId).Lines.Select(l => $"{l.Upc}x{l.Quantity}"));

        [Fact]
        public void OrdersPageThroughTheJobsTwentyAPage()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var screen = session.Do("tap Orders", "wait");
                // 23 jobs fill page one with 20 and leave 3 for page two, and paging past the last
                // page stays on it.
                Assert.Contains("Page: 1 of 2", screen);
                Assert.Equal(20, Rows(screen));

                screen = session.Do("tap >", "wait");
                Assert.Contains("Page: 2 of 2", screen);
                Assert.Equal(3, Rows(screen));
                Assert.Contains("Page: 2 of 2", session.Do("tap >", "wait"));
                Assert.Contains("Page: 1 of 2", session.Do("tap <", "wait"));
            }
        }

        [Fact]
        public void OrdersThatCannotLoadSaySo()
        {
            // A one-second token and a 1.5 s pause let the token expire. With the refresh tokens
            // cleared it cannot be renewed, so loading orders fails.
            using (var session = new Session(tokenLifetimeSeconds: 1))
            {
                session.SignIn();
                System.Threading.Thread.Sleep(1500);
                session.Store.RefreshTokens.Clear();
                Assert.Contains("** alert: Error | Something went wrong.", session.Do("tap Orders", "wait"));
                session.Do("answer OK");
            }
        }

        [Fact]
        public void OrderEntryAddsUpdatesAndDeletesLines()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var screen = session.Do("tap Orders", "wait", "tap Walmart | 1042", "wait");
                Assert.Contains("Planogram: PG-HBA-12", screen);
                Assert.Contains("#Store: 1042 Dates:", screen);
                Assert.Contains("064120000203 | Daily conditioner 400 ml | 12", screen);

                // A UPC not yet on the order is added with quantity 1.
                screen = session.Do("type Enter or scan upc code = 064120000104");
                Assert.Contains("toast: Success", screen);
                Assert.Contains("064120000104 | Hydrating shampoo 400 ml | 1", screen);

                // With QTY 5, entering the same UPC updates its line instead of adding one; with
                // Delete ticked, entering a UPC removes its line. Starting from 203x12,500x3, this
                // ends at 500x3,104x5.
                session.Do("type QTY = 5", "type Enter or scan upc code = 064120000104", "wait");
                session.Do("check Delete", "type Enter or scan upc code = 064120000203", "wait");
                Assert.Equal("064120000500x3,064120000104x5", Lines(session, 5001));
                Assert.DoesNotContain("Daily conditioner", session.Screen);
            }
        }

        [Fact]
        public void TheUpcAndQuantityAreCheckedBeforeAndByTheServer()
        {
            using (var session = new Session())
            {
                session.SignIn();
                session.Do("tap Orders", "wait", "tap Walmart | 1042", "wait");

                // A UPC that is not on the planogram is rejected with a toast, and an empty UPC
                // with an alert.
                Assert.Contains("toast: UPC 999 is not on planogram PG-HBA-12.", session.Do("type Enter or scan upc code = 999"));
                Assert.Contains("** alert: Error | UPC is required.", session.Do("type Enter or scan upc code = ", "wait"));
                // Quantity 0 comes back as an error alert, and the lines stay as they were.
                session.Do("answer OK", "type QTY = 0", "type Enter or scan upc code = 064120000104", "wait");
                Assert.Contains("** alert: Error | Quantity must be at least 1.", session.Screen);
                Assert.Equal("064120000203x12,064120000500x3", Lines(session, 5001));
                session.Do("answer OK");
            }
        }

        [Fact]
        public void TheScannerAddsAndDeletesLinesAndStoresTheScannerConfig()
        {
            using (var session = new Session())
            {
                session.SignIn();
                session.Do("tap Orders", "wait", "tap Walmart | 1042", "wait");
                // Opening an order stores the scanner config in SecureStorage as JSON.
                Assert.Contains("\"DelayBetweenContinuousScans\":1000", SecureStorage.GetAsync("ScannerConfig").Result);

                Assert.Contains("<on> Add mode", session.Do("tap img:barcodeOrder.png", "wait"));
                // In add mode, a scanned UPC is appended with quantity 1.
                Assert.Contains("toast: Success", session.Do("scan 064120000302"));
                Assert.Equal("064120000203x12,064120000500x3,064120000302x1", Lines(session, 5001));

                // Unticking Add mode switches to delete mode, so the next scan removes the 500
                // line.
                Assert.Contains("<off> Delete mode", session.Do("check Add mode", "check Continuous scan", "tap img:circle.png"));
                session.Do("scan 064120000500", "wait");
                Assert.Equal("064120000203x12,064120000302x1", Lines(session, 5001));

                // Closing the scanner carries its mode back to the Delete box on the order page.
                var screen = session.Do("tap img:close.png");
                Assert.Contains("# Inventory Scan (no Layout)", screen);
                Assert.Contains("Delete | [x]", screen);

                // Opened in delete mode, the first toggle goes back to add mode.
                session.Do("tap img:barcodeOrder.png", "wait", "check Delete mode");
                Assert.Contains("<on> Add mode", session.Screen);
                Assert.Contains("Delete | [ ]", session.Do("tap img:close.png"));
            }
        }

        [Fact]
        public void AnOrderWithLinesIsSubmittedAndCanBeUnsubmitted()
        {
            using (var session = new Session())
            {
                session.SignIn();
                // Order 6002 has lines, so submitting it succeeds and the page then offers to
                // cancel.
                session.Do("tap Orders", "wait", "tap Walmart | 1042", "wait", "tap Submit");
                Assert.Contains("** alert: Success | Order submitted.", session.Screen);
                Assert.Contains("Submitted (Cancel)", session.Do("answer OK", "wait"));
                Assert.True(session.Store.Orders.Single(o => o.Id == 6002).IsSubmitted);

                // UnSubmit is called on a new OrderService outside the UI; it answers 204 No
                // Content and clears the stored flag.
                Assert.Equal(HttpStatusCode.NoContent, new OrderService().UnSubmit(6002).Result.StatusCode);
                Assert.False(session.Store.Orders.Single(o => o.Id == 6002).IsSubmitted);
            }
        }

        [Fact]
        public void AnEmptyOrderIsSubmittedOnlyWithNoCountRequired()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var submitted = session.Store.Orders.Count(o => o.IsSubmitted);
                // The order for store 1077 has no lines, so submitting is refused and no order
                // becomes submitted.
                session.Do("tap Orders", "wait", "tap Walmart | 1077", "wait", "tap Submit");
                Assert.Contains("** alert: Error | The order has no lines: add lines or tick No Count Required.", session.Screen);
                Assert.Equal(submitted, session.Store.Orders.Count(o => o.IsSubmitted));

                session.Do("answer OK", "check No Count Required", "tap Submit");
                Assert.Contains("** alert: Success | Order submitted.", session.Screen);
                // The last order in the store must be submitted, flagged as needing no count, and
                // have no lines.
                var order = session.Store.Orders.Last();
                Assert.True(order.IsSubmitted && order.NoOrderNeeded && order.Lines.Count == 0);
                session.Do("answer OK");
            }
        }

        [Fact]
        public void ScannerSettingsAreReachedFromTheFlyoutAndKept()
        {
            using (var session = new Session())
            {
                session.SignIn();
                Assert.Contains("- Scanner settings", session.Do("flyout"));
                // Try harder stays ticked after going to the Dashboard and coming back; Reset
                // unticks it and Close returns to the Dashboard.
                session.Do("tap Scanner settings", "check Try harder", "tap Dashboard");
                var screen = session.Do("tap Scanner settings");
                Assert.Contains("Try harder\n[x]", screen);

                Assert.Contains("Try harder\n[ ]", session.Do("tap Reset"));
                Assert.Contains("# Dashboard", session.Do("tap Close", "wait"));
            }
        }

        [Fact]
        public void StoredScannerDelaysKeepTheirMinimums()
        {
            using (var session = new Session())
            {
                session.SignIn();
                // Each typed delay is stored after the page adjusts it: 50 becomes 1000, 600
                // becomes 150 and 400 is kept.
                session.Do("tap Scanner settings",
                    "type Delay between continuous scans = 50",
                    "type Delay between analyzing frames = 600",
                    "type Initial delay before analyzing frames = 400");
                Assert.Equal("1000", SecureStorage.GetAsync("DelayBetweenContinuousScans").Result);
                Assert.Equal("150", SecureStorage.GetAsync("DelayBetweenAnalyzingFrames").Result);
                Assert.Equal("400", SecureStorage.GetAsync("InitialDelayBeforeAnalyzingFrames").Result);

                // After a restart, the settings page shows the stored values again.
                session.Restart();
                var screen = session.Do("tap Scanner settings");
                Assert.Contains("[: 1000]", screen);
                Assert.Contains("[: 150]", screen);
                Assert.Contains("[: 400]", screen);
            }
        }
    }
}
