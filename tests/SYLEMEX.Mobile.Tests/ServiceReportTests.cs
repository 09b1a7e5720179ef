/*
 * Drives the service report screen through a scripted Session. Each test signs in, reaches a
 * report from the schedule, and sends text steps such as tap, pick, type, photo and answer. It
 * then checks the returned screen text and the Session's Store. OpenReport is the shared path to a
 * report, and Photo writes a file into the session's data directory and returns the step that
 * attaches it. Rows are found by their date span text, so the fields below must match how the
 * schedule prints services relative to today.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    /// <summary>
    /// Each test answers the alerts the app awaits, or the test would wait for the app's work.
    /// </summary>
    public class ServiceReportTests
    {
        // Service 5029 (report with photos, sign-off and deficiency) starts today, 5028 needs an order.
        private static readonly string Report5029 = $"{DateTime.Today:d MMM} | {DateTime.Today.AddDays(4):d MMM}";
        /// <summary>
        /// Built as start | end in the d MMM form the schedule row shows; 5028 runs from yesterday
        /// to ten days ahead.
        /// </summary>
        private static readonly string Report5028 = $"{DateTime.Today.AddDays(-1):d MMM} | {DateTime.Today.AddDays(10):d MMM}";

        /// <summary>
        /// Signs in with the Session's default user and opens Schedule. If the row's text is not on
        /// that screen, it taps (&gt;) once before tapping the row. Returns the screen after Show /
        /// Enter Report has loaded.
        /// </summary>
        private static string OpenReport(Session session, string row)
        {
            session.SignIn();
            if (!session.Do("tap Schedule", "wait").Contains(row))
                session.Do("tap (>)", "wait");
            return session.Do($"tap {row}", "wait", "tap Show / Enter Report", "wait");
        }

        /// <summary>
        /// Writes the fixed bytes decoded from the Base64 literal into the session's data directory
        /// under the given name. Returns a photo step naming that path, for a later Take Picture or
        /// Upload tap to use.
        /// </summary>
        private static string Photo(Session session, string name)
        {
            var path = Path.Combine(session.DataDirectory, name);
            File.WriteAllBytes(path, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            return $"photo {path}";
        }

        [Fact]
        public void TheReportShowsItsPartsAndCloseReturnsToServiceInfo()
        {
            using (var session = new Session())
            {
                var screen = OpenReport(session, Report5029);
                Assert.Contains("# Service Report", screen);
                Assert.Contains("(Submit) (Save) (Close)", screen);
                // CompleteDate defaults to today for a report not yet saved.
                Assert.Contains($"CompleteDate {{date: {DateTime.Today:yyyy-MM-dd}}}", screen);
                // Time In starts with no value, shown by the empty Select... picker.
                Assert.Contains("Time In\n{Select...: }\nTime Out", screen);
                // Sections appear in this order, and the Photos count starts at zero.
                Assert.Contains("Photos (0)\nDeficiency\nSign-off/order\nCut-in\nWere all new items cut in?", screen);
                Assert.Contains("Client Comments", screen);

                screen = session.Do("tap Close");
                Assert.Contains("# Service Info", screen);
                Assert.Contains("(Show / Enter Report)", screen);
            }
        }

        [Fact]
        public void TimesSetBillableAndATimeOutBeforeTimeInIsRefusedOnSave()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // 8:00 AM to 12:30 PM is 4.5 hours, shown as Billable 4.50 before any save.
                var screen = session.Do("pick Time In = 8:00 AM", "pick Time Out = 12:30 PM");
                Assert.Contains("Billable 4.50", screen);

                // Moving Time Out to 7:45 AM, before Time In, drops Billable to 0.00, and Save
                // answers with an error alert.
                screen = session.Do("pick Time Out = 7:45 AM", "tap Save");
                Assert.Contains("Billable 0.00", screen);
                Assert.Contains("** alert: Error | Time Out must be after Time In.", screen);
                // No report is stored for 5029, so the refused save wrote nothing.
                Assert.Null(session.Store.Service(5029).Report);
            }
        }

        [Fact]
        public void TheCommentIconOpensThePopupSaveKeepsTheTextCancelDropsIt()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // Answering the first question gives it a value to check after Cancel.
                session.Do("pick Were all new items cut in? = Some items missing");
                // #3 picks the third empty comment icon, the one beside the sign-off question.
                var screen = session.Do("tap img:comment_empty.png #3");
                Assert.Contains("[popup] Comment", screen);
                screen = session.Do("type Comment = Manager away", "tap Save");
                // After Save the icon beside that question turns from comment_empty to comment.
                Assert.Contains("Did the department manager sign off?\n{: }\n(img:comment.png)", screen);

                // Cancel discards the typed text, so the first question keeps its answer and its
                // empty icon.
                screen = session.Do("tap img:comment_empty.png #1", "type Comment = Not kept", "tap Cancel");
                Assert.Contains("Were all new items cut in?\n{: Some items missing}\n(img:comment_empty.png)", screen);
            }
        }

        [Fact]
        public void PhotosUploadToTheirSectionsAndATappedPhotoIsDeleted()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // Two photos go to the Photos section in one upload, which reports a single
                // success.
                var screen = session.Do("tap Photos (0)", Photo(session, "shelf1.png"), Photo(session, "shelf2.png"), "tap Upload");
                Assert.Contains("** alert: Success | File uploaded successfully.", screen);
                // #2 is the Take Picture button of the second section, Deficiency. Its alert must
                // be answered before the next step.
                screen = session.Do("answer OK", "tap Deficiency", Photo(session, "form.png"), "tap Take Picture #2", "wait");
                Assert.Contains("** alert: Success | Image uploaded.", screen);
                // #3 is the Upload button of the third section, Sign-off/order.
                screen = session.Do("answer OK", "tap Sign-off/order", Photo(session, "signed.png"), "tap Upload #3", "wait", "answer OK");
                // Photos counts only its own section, 2, while all four uploaded images render as
                // http links.
                Assert.Contains("Photos (2)", screen);
                Assert.Equal(4, screen.Split('\n').Count(l => l.StartsWith("(img:http")));
                // Deficiency images carry a DF_ name and sign-off images a SOF_ name, each listed
                // under its own section's buttons.
                Assert.Matches("Deficiency\n\\(Take Picture\\)\n\\(Upload\\)\n\\(img:http[^\n]*/DF_[^\n]*\nSign-off/order\n\\(Take Picture\\)\n\\(Upload\\)\n\\(img:http[^\n]*/SOF_", screen);

                // The first http image is the first Photos entry; tapping it asks for
                // confirmation, and Yes deletes it.
                screen = session.Do("tap img:http #1", "answer Yes", "wait");
                Assert.Contains("** alert: Success | File deleted.", screen);
                Assert.Contains("Photos (1)", screen);
                // The store drops from 4 images to 3.
                Assert.Equal(3, session.Store.Service(5029).Images.Count);
                session.Do("answer OK");
            }
        }

        [Fact]
        public void SaveStoresTheReportAndReopeningShowsTheSame()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // Sets every field once: yesterday's date, 9:45 AM to 4:30 PM, two answers, a
                // comment on the first question saved through its popup, and Client Comments.
                session.Do("date CompleteDate = " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"),
                    "pick Time In = 9:45 AM", "pick Time Out = 4:30 PM",
                    "pick Were all new items cut in? = Yes", "pick Were discontinued items removed? = No",
                    "tap img:comment_empty.png #1", "type Comment = Two facings short", "tap Save",
                    "type Comments = Strips replaced");
                var screen = session.Do("tap Save", "wait");
                Assert.Contains("** alert: Success | Service report saved successfully.", screen);
                // Answering the success alert leaves the report for Service Info.
                Assert.Contains("# Service Info", session.Do("answer OK"));
                var report = session.Store.Service(5029).Report;
                // Times are stored as decimal hours: 9:45 AM is 9.75 and 4:30 PM is 16.5, so
                // Billable is 16.5 - 9.75 = 6.75.
                Assert.Equal(9.75m, report.TimeIn);
                Assert.Equal(16.5m, report.TimeOut);

                screen = session.Do("tap Show / Enter Report", "wait");
                Assert.Contains($"CompleteDate {{date: {DateTime.Today.AddDays(-1):yyyy-MM-dd}}}", screen);
                Assert.Contains("Time In {Select...: 9:45 AM} Time Out {Select...: 4:30 PM} Billable 6.75", screen);
                // The saved comment shows as the filled comment icon on the first question.
                Assert.Contains("Were all new items cut in?\n{: Yes}\n(img:comment.png)\nWere discontinued items removed?\n{: No}", screen);
                Assert.Contains("[text: Strips replaced]", screen);
                // A second Save of an already stored report succeeds as well.
                Assert.Contains("** alert: Success | Service report saved successfully.", session.Do("tap Save", "wait"));
                session.Do("answer OK");
            }
        }

        [Fact]
        public void SubmitListsWhatIsMissingThenSubmitsAndHidesUnSubmitFromAMerchandiser()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // An empty report fails every submit check at once, and all of them are listed in
                // one numbered alert.
                var screen = session.Do("tap Submit", "wait");
                Assert.Contains("** alert: Error | 1. Unanswered question.\n2. Time In and Time Out are required.\n3. Photos are required.\n4. Sign-off is required.\n5. Deficiency form is required.", screen);

                // Clears each listed item in turn: times, all three answers, and one photo per
                // section, answering each upload alert.
                session.Do("answer OK", "pick Time In = 7:00 AM", "pick Time Out = 9:00 AM",
                    "pick Were all new items cut in? = Yes", "pick Were discontinued items removed? = Yes",
                    "pick Did the department manager sign off? = Yes",
                    "tap Photos (0)", Photo(session, "shelf.png"), "tap Take Picture", "wait", "answer OK",
                    "tap Deficiency", Photo(session, "form.png"), "tap Upload #2", "wait", "answer OK",
                    "tap Sign-off/order", Photo(session, "signed.png"), "tap Upload #3", "wait", "answer OK");
                screen = session.Do("tap Submit", "wait");
                Assert.Contains("** alert: Success | Service report submitted successfully.", screen);
                Assert.True(session.Store.Service(5029).IsSubmitted);

                screen = session.Do("answer OK", "tap Show / Enter Report", "wait");
                // Bounded by newlines, the button row holds only Save and Close, so a merchandiser
                // sees neither Submit nor UnSubmit on a submitted report.
                Assert.Contains("\n(Save) (Close)\n", screen);
            }
        }

        [Fact]
        public void AnAdminUnSubmitsASubmittedReport()
        {
            using (var session = new Session())
            {
                // Signs in as the admin, whose charged service 5103 is already submitted.
                session.SignIn("2001", "admin1");
                var screen = session.Do("tap Charges", "wait", "tap Sobeys", "wait", "tap Show / Enter Report", "wait");
                // An admin sees UnSubmit in place of Submit.
                Assert.Contains("(UnSubmit) (Save) (Close)", screen);

                screen = session.Do("tap UnSubmit", "wait");
                Assert.Contains("** alert: Success | Service report unsubmitted successfully.", screen);
                Assert.False(session.Store.Service(5103).IsSubmitted);
                // Reopening shows Submit again once the report is unsubmitted.
                Assert.Contains("(Submit) (Save) (Close)", session.Do("answer OK", "tap Show / Enter Report", "wait"));
            }
        }

        [Fact]
        public void TheTimeListRunsFromSixAmToElevenFortyFivePmByQuarterHours()
        {
            using (var session = new Session())
            {
                OpenReport(session, Report5029);
                // 5:45 AM is not in the list, so the pick fails and the screen names every allowed
                // value after the quoted prefix.
                var screen = session.Do("pick Time In = 5:45 AM");
                // 28 is the length of the prefix "'Time In' has no '5:45 AM': ". The rest of that
                // line is split on comma and space.
                var times = screen.Substring(screen.IndexOf("'Time In' has no '5:45 AM': ") + 28).Split('\n')[0].Split(", ");
                // 6:00 AM through 11:45 PM is 18 hours of four quarters each, 72 values.
                Assert.Equal(72, times.Length);
                Assert.Equal(new[] { "6:00 AM", "6:15 AM", "6:30 AM", "6:45 AM", "7:00 AM" }, times.Take(5));
                // Index 23 is 6:00 AM plus 23 x 15 minutes, 11:45 AM, so the next items show the
                // AM to PM switch at noon.
                Assert.Equal(new[] { "11:45 AM", "12:00 PM", "12:15 PM" }, times.Skip(23).Take(3));
                Assert.Equal("11:45 PM", times.Last());
            }
        }

        [Fact]
        public void SubmitNeedsTheRequiredOrdersSubmitted()
        {
            using (var session = new Session())
            {
                // 5028 needs one order and has none submitted, and the report states this on
                // opening.
                var screen = OpenReport(session, Report5028);
                Assert.Contains("Submitted 0 out of 1 required orders / scans.", screen);
                // Answers this service's own questions and sets times so that the orders rule is
                // the only failing check.
                session.Do("pick Time In = 10:00 AM", "pick Time Out = 11:00 AM", "pick Shelf condition = Good",
                    "pick Out-of-stock items found? = None", "pick Follow-up visit needed? = No");
                screen = session.Do("tap Submit", "wait");
                // The alert ends right after item 1, which shows that no other check failed.
                Assert.Contains("** alert: Error | 1. Orders are required and not all are submitted.\n | [OK]", screen);
                Assert.False(session.Store.Service(5028).IsSubmitted);
                session.Do("answer OK");
            }
        }
    }
}
