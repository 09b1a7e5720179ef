/*
 * Drives the charges, invoices and misc-charge screens through a Session that signs in, replays
 * text commands and returns the rendered screen as text. Each test checks that text against the
 * records in the session's Store. Each test owns its session in a using block, and several change
 * Store records mid-test, so the next load or tap shows whether the app read them again. Rows are
 * found and tapped by their display text, so a misc charge id is turned into the day it was
 * entered, and amounts are checked as units times rate.
 */
using System;
using System.IO;
using System.Linq;
using ApiServer;
using SYLEMEX.Mobile.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class ChargesTests
    {
        // The three months to the end of this month: 15 May gives 1 March to 31 May.
        private static readonly DateTime From = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
        private static readonly DateTime To = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1);

        /// <summary>
        /// Formats a date the way the list rows print it: the day with no leading zero, then the
        /// culture's short month name, so 5 March reads "5 Mar" under an English culture.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("d MMM");

        /// <summary>
        /// Every test starts signed in and then runs its own opening commands; the caller owns the
        /// returned session and disposes it.
        /// </summary>
        private static Session Open(params string[] commands)
        {
            var session = new Session();
            session.SignIn();
            session.Do(commands);
            return session;
        }

        /// <summary>
        /// Looks up the day a misc charge was entered, which is the text its row starts with; First
        /// throws if the id is not in the store, so callers must read it before removing that
        /// charge.
        /// </summary>
        private static string Misc(Session session, int id) => Day(session.Store.MiscCharges.First(m => m.Id == id).DateEntered);

        /// <summary>
        /// Takes the first screen line that reports an opened file, cuts off the prefix and
        /// surrounding whitespace to get the path, and reads the file's bytes; First throws when no
        /// file was opened.
        /// </summary>
        private static byte[] OpenedFile(string screen) =>
            File.ReadAllBytes(screen.Split('\n').First(l => l.StartsWith("opened file: ")).Substring("opened file: ".Length).Trim());

        [Fact]
        public void ChargesAreFilteredRefreshedAndOpenTheirService()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Filter"))
            {
                var screen = session.Screen;
                // Before anything is picked, the filter opens with the default three-month range.
                Assert.Contains($"From Date: {{date: {From:yyyy-MM-dd}}}", screen);
                Assert.Contains($"To Date: {{date: {To:yyyy-MM-dd}}}", screen);
                Assert.Contains("Pet food shelf maintenance | 47", screen);

                // After the status filter and a reload, only charges not yet approved remain.
                screen = session.Do("pick Status: = NotApprovedYet", "tap Load", "wait");
                Assert.Contains("Snack aisle cut-in | 82", screen);
                Assert.Contains("Beverage cooler audit | 56", screen);
                Assert.DoesNotContain("Pet food shelf maintenance", screen);

                // The charge's status is changed in the store behind the page, then the current
                // page's refresh command runs directly. The row can only vanish if the refresh
                // reloads with the Not Approved Yet filter still set.
                session.Store.Charges.First(c => c.Id == 7008).ApprovalStatus = ApprovalStatus.ApprovedAutomatically;
                ((ChargesViewModel)Shell.Current.CurrentPage.BindingContext).RefreshCommand.Execute(null);
                Assert.DoesNotContain("Snack aisle cut-in", session.Do("wait"));

                // With the job picked and every status allowed, the misc list shows that job's
                // rows and no row of type Other.
                screen = session.Do("tap Misc Charges", "tap Filter", "pick Job: = J24-1004 - Automotive planogram refresh", "pick Status: = AllCharges", "tap Load", "wait");
                Assert.Contains($"{Misc(session, 9005)} | 2 | Travel | 2 | 30", screen);
                Assert.DoesNotContain("Other", screen);

                // Tapping a service charge row opens the Service Info page of the service it
                // belongs to.
                screen = session.Do("tap Service Charges", "tap Automotive planogram refresh", "wait");
                Assert.Contains("# Service Info", screen);
                Assert.Contains("Job: J24-1004", screen);
            }
        }

        [Fact]
        public void PreliminaryShowsTheOpenChargesAndSubmitsThem()
        {
            using (var session = Open("flyout", "tap Charges", "wait"))
            {
                // A report submitted days after the service still shows the day it was completed.
                var service = session.Store.Services.First(s => s.Id == 5027);
                service.Report.SubmittedDate = DateTime.Today;
                var screen = session.Do("tap Preliminary", "wait");
                Assert.Contains("# Invoice (Preliminary)", screen);
                Assert.Contains($"{Day(service.Report.CompletedDate.Value)} | J24-1001 WMT #1042 Reset | 2.5 | 20.00 | 4 | 80.00", screen);
                // The misc rows multiply out units and rate, as 1.5 at 18.00 gives 27.00.
                Assert.Contains($"{Misc(session, 9003)} | Travel - Time Only - Detour around a closed highway | 1.5 | 18.00 | 1 | 27.00", screen);
                Assert.Contains($"{Misc(session, 9004)} | Parking - Street parking | 8.00 | 0 | 8.00", screen);
                Assert.DoesNotContain("Duplicate of the continuity charge", screen);
                // The sub total adds the two totals, 488.50 + 79.75 = 568.25, and the grand total
                // adds the tax line, 568.25 + 28.01 = 596.26.
                Assert.Contains("Total Billable: 488.50", screen);
                Assert.Contains("Total Miscellaneous: 79.75", screen);
                Assert.Contains("SUB TOTAL : 568.25", screen);
                Assert.Contains("HST/GST 5% : 28.01", screen);
                Assert.Contains("GRAND TOTAL : 596.26", screen);

                screen = session.Do("tap Download PDF");
                Assert.Contains("JobFiles/preliminary.pdf", screen);
                // A PDF file starts with the four ASCII bytes %PDF, so the opened file must carry
                // that header.
                Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(OpenedFile(screen), 0, 4));

                // Submitting returns to the Charges list and ties the open charges to the new
                // invoice, as charge 7012 shows.
                screen = session.Do("tap Submit");
                Assert.Contains("toast: Invoice with id=8003 was submitted successfully.", screen);
                Assert.Contains("# Charges", screen);
                Assert.Equal(8003, session.Store.Charges.First(c => c.Id == 7012).InvoiceId);

                // Once submitted, the charges are no longer open, so the preliminary totals zero
                // and a second submit is refused.
                screen = session.Do("tap Preliminary", "wait");
                Assert.Contains("GRAND TOTAL : 0.00", screen);
                Assert.Contains("** alert: Error | There are no charges to invoice", session.Do("tap Submit"));
                // Dismisses the error alert before the session is disposed.
                session.Do("answer OK");
            }
        }

        [Fact]
        public void InvoicesAreFilteredByJobAndOpenTheirPreview()
        {
            using (var session = Open("flyout", "tap Invoices", "wait", "tap Filter"))
            {
                var screen = session.Screen;
                Assert.Contains($"From Date: {{date: {From:yyyy-MM-dd}}}", screen);
                Assert.Contains($"To Date: {{date: {To:yyyy-MM-dd}}}", screen);
                Assert.Contains("INV-8002 | 165.38", screen);

                // Narrows both the start date and the job; INV-8002 drops out while INV-8001
                // stays.
                screen = session.Do("date From Date: = " + DateTime.Today.AddDays(-70).ToString("yyyy-MM-dd"), "pick Job: = J24-1005 - Health & beauty inventory scan", "tap Load", "wait");
                Assert.Contains("INV-8001 | 185.85", screen);
                Assert.DoesNotContain("INV-8002", screen);

                screen = session.Do("tap INV-8001", "wait");
                Assert.Contains("# Invoice #8001", screen);
                // An invoice that was already submitted opens without a Submit button.
                Assert.DoesNotContain("(Submit)", screen);
                Assert.Contains("GRAND TOTAL : 185.85", screen);
                // Its PDF is saved under JobFiles with the invoice id in the file name.
                Assert.Contains("JobFiles/Invoice_8001.pdf", session.Do("tap Download PDF"));
            }
        }

        [Fact]
        public void ANewTravelChargeIsSavedWithItsServices()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges", "tap img:icons_add_new.png", "wait"))
            {
                // A new misc charge opens as a Km Only travel charge, and submitting it with no
                // units is refused.
                Assert.Contains("{: Km Only}", session.Screen);
                Assert.Contains("** alert: Error | Enter the units.", session.Do("tap Submit"));

                // The picker lists services as job, store and service date; this one lies six days
                // back.
                var service = $"J24-1006-2210-{DateTime.Today.AddDays(-6):yyyy-MM-dd}";
                var screen = session.Do("answer OK", "type KM = 120", $"pick Select: = {service}", "tap Add", "type Comments = Two stores", "tap Submit");
                Assert.Contains("toast: Created successfully.", screen);
                // 120 km is over the 100 km threshold, so 120 × 0.45 = 54.
                Assert.Contains($"{Day(DateTime.Today)} | 1 | Travel | 120 | 54", session.Do("wait"));
                var charge = session.Store.MiscCharges.Last();
                // The picked service is saved with the charge by its id.
                Assert.Equal(new[] { 5026 }, charge.ServiceIds);
                Assert.Equal(0.45m, charge.Rate);
            }
        }

        [Fact]
        public void EachTravelTypeSetsItsRateAndAmount()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges", "tap img:icons_add_new.png", "wait"))
            {
                // Km Only: below the 100 km threshold the low rate, from it on the high one.
                Assert.Contains("[text: 99]\n$\n[text: 0.55]\n$\n[text: 54.45]", session.Do("type KM = 99"));
                Assert.Contains("[text: 100]\n$\n[text: 0.45]\n$\n[text: 45]", session.Do("type KM = 100"));

                // Time Only uses the hours field: 2.5 × 18 = 45.
                Assert.Contains("[text: 2.5]\n$\n[text: 18]\n$\n[text: 45]", session.Do("pick ChargeType = Time Only", "type Hours: = 2.5"));

                session.Do("pick ChargeType = Continuity");
                // Continuity shows 15 for each attached service, so two services give 30 and
                // removing one leaves 15.
                foreach (var day in new[] { -6, -3 })
                    session.Do($"pick Select: = J24-{(day == -6 ? "1006-2210" : "1001-1042")}-{DateTime.Today.AddDays(day):yyyy-MM-dd}", "tap Add");
                Assert.Contains("[text: 15]\n$\n[text: 30]", session.Screen);
                Assert.Contains("[text: 15]\n$\n[text: 15]", session.Do("tap img:icon_remove_50.png"));

                // A Flat Rate charge with no amount is refused on submit.
                var screen = session.Do("pick ChargeType = Flat Rate", "tap Submit");
                Assert.Contains("** alert: Error | The amount must be greater than 0.", screen);
                session.Do("answer OK");
            }
        }

        [Fact]
        public void AStoredMiscChargeOpensWithItsValuesAndIsUpdated()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges"))
            {
                // A manager-approved charge does not open for editing, and the alert leaves the
                // user on the Charges list.
                var screen = session.Do($"tap {Misc(session, 9003)}");
                Assert.Contains("** alert: Error | This charge was approved by a manager and cannot be changed.", screen);
                Assert.Contains("# Charges", screen);

                // The flat rate charge keeps the flat rate, not the printing rate per page.
                screen = session.Do("answer OK", $"tap {Misc(session, 9006)}", "wait");
                Assert.Contains("{: Flat Rate}\n$\n[text: 25]", screen);
                Assert.Contains("[text: Duplicate of the continuity charge]", screen);
                // The top of the navigation stack is the edit page, and its view model holds the
                // rate that gets saved.
                var page = (MiscChargeEditViewModel)Shell.Current.Navigation.NavigationStack.Last().BindingContext;
                Assert.Equal(25m, page.MiscCharges.MiscChargeRate);

                // Saving writes the new amount and comments back onto the same stored charge.
                screen = session.Do("type Amount = 30", "type Comments = Parking lot closed", "tap Submit");
                Assert.Contains("toast: Updated successfully.", screen);
                var charge = session.Store.MiscCharges.First(m => m.Id == 9006);
                Assert.Equal(30m, charge.Amount);
                Assert.Equal("Parking lot closed", charge.Comments);
            }
        }

        [Fact]
        public void AStoredChargeOtherThanTravelOpensWithItsAmount()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges"))
            {
                var screen = session.Do($"tap {Misc(session, 9004)}", "wait");
                Assert.Contains("Charge {: Parking}", screen);
                Assert.Contains("$\n[text: 8]", screen);
            }
        }

        [Fact]
        public void AMiscChargeThatNoLongerLoadsClosesItsPage()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges"))
            {
                // The row text is built while the charge still exists, because Misc throws once
                // the charge is removed.
                var row = $"{Misc(session, 9004)} | 1 | Parking | 8";
                session.Store.MiscCharges.RemoveAll(m => m.Id == 9004);
                // The list still shows the removed charge, but tapping it ends back on Charges,
                // and the reloaded list no longer has the row.
                var screen = session.Do($"tap {row}", "wait");
                Assert.Contains("# Charges", screen);
                Assert.DoesNotContain(row, screen);
            }
        }

        [Fact]
        public void AChargeSwitchedToTravelShowsItsUnitsAndRate()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges"))
            {
                // Switching a stored Other charge to Km Only travel shows the KM field and rates
                // it below the threshold: 50 × 0.55 = 27.5.
                var screen = session.Do($"tap {Misc(session, 9007)} | 0 | Other | 14.75", "wait",
                    "pick Charge = Travel", "pick ChargeType = Km Only", "type KM = 50");
                Assert.Contains("KM\nPer km rate:", screen);
                Assert.Contains("[text: 50]\n$\n[text: 0.55]\n$\n[text: 27.5]", screen);
            }
        }

        [Fact]
        public void AMiscChargeIsDeletedOnlyWhenConfirmed()
        {
            using (var session = Open("flyout", "tap Charges", "wait", "tap Misc Charges"))
            {
                var row = $"{Misc(session, 9007)} | 0 | Other | 14.75";
                // Answering No keeps the edit page open and leaves the charge in place.
                session.Do($"tap {row}", "wait", "tap Delete", "answer No");
                Assert.Contains("# Add/Edit Misc Charge", session.Screen);

                // Answering Yes removes the charge from the store and from the reloaded list.
                Assert.Contains("toast: Deleted successfully.", session.Do("tap Delete", "answer Yes"));
                Assert.DoesNotContain(row, session.Do("wait"));
                Assert.DoesNotContain(session.Store.MiscCharges, m => m.Id == 9007);
            }
        }
    }
}
