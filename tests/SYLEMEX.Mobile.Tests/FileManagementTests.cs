/*
 * Checks the file browser screen: the root folders, and a search that narrows them until Reset. It
 * also covers moving into and back out of folders, and downloading a file into the app's JobFiles
 * storage and then opening it. Each test signs in and opens the page through OpenFileManagement,
 * then drives it with text commands and reads the returned screen text.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class FileManagementTests
    {
        /// <summary>
        /// Command prefix that taps the download icon of the file named after it.
        /// </summary>
        private const string Download = "tap (img:cloud_download_alt_solid.png) @ ";

        private static Session OpenFileManagement()
        {
            var session = new Session();
            session.SignIn();
            session.Do("tap File Management", "wait");
            return session;
        }

        [Fact]
        public void FoldersShowTheRootsAndSearchNarrowsThemUntilReset()
        {
            using (var session = OpenFileManagement())
            {
                Assert.Contains("- Forms\n- Planograms\n- Training\n", session.Screen);
                Assert.DoesNotContain("Walmart", session.Screen);

                // The search matches the typed text anywhere in a folder name: "a" keeps
                // Planograms and Training, and "TRAIN" matches Training regardless of case.
                var screen = session.Do("type Job = a", "tap Search");
                Assert.Contains("- Planograms\n- Training\n", screen);
                Assert.DoesNotContain("Forms", screen);

                // An empty search after a narrowed one still lists only Training; only Reset
                // clears the field and brings back all roots.
                screen = session.Do("type Job = TRAIN", "tap Search", "type Job = ", "tap Search");
                Assert.DoesNotContain("Planograms", screen);
                Assert.Contains("- Training", screen);

                screen = session.Do("tap Reset");
                Assert.Contains("[Job: ]\n(Search)\n(Reset)\n- Forms\n- Planograms\n- Training\n", screen);
                Assert.DoesNotContain("Walmart", screen);
            }
        }

        [Fact]
        public void AFolderShowsItsSubfoldersAndFilesAndBackReturns()
        {
            using (var session = OpenFileManagement())
            {
                var screen = session.Do("tap Training", "wait");
                Assert.Contains("- Safety\n- Welcome.txt (img:", screen);

                screen = session.Do("tap Safety", "wait");
                Assert.Contains("- Ladder-safety.txt (img:", screen);
                Assert.DoesNotContain("Welcome", screen);

                Assert.Contains("- Safety\n- Welcome.txt (img:", session.Do("back"));
            }
        }

        [Fact]
        public void DownloadSavesTheServersBytesUnderJobFilesAndOpensThem()
        {
            using (var session = OpenFileManagement())
            {
                // A file that is listed in the folder but not found on the server gives an error
                // instead of a saved file.
                var screen = session.Do("tap Forms", "wait", Download + "Expense-policy.pdf");
                Assert.Contains("** alert: Error | File not found.", screen);

                screen = session.Do("answer OK", Download + "Deficiency-form-guide.pdf");
                var saved = Path.Combine(session.DataDirectory, "storage", "JobFiles", "Deficiency-form-guide.pdf");
                Assert.Contains($"opened file: {saved}", screen);
                // Fetches the same file straight from the server with the app's bearer token, so
                // the saved bytes can be compared with what the server serves.
                var client = new HttpClient();
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.Token);
                var served = client.GetByteArrayAsync("http://127.0.0.1:5080/prod/FileManagement/files/406/download").Result;
                Assert.Equal(served, File.ReadAllBytes(saved));
            }
        }

        [Fact]
        public void AFileNameLeadingOutOfJobFilesIsNotSaved()
        {
            using (var session = OpenFileManagement())
            {
                // The stored name is changed to climb one folder up; the download must end in an
                // error and write nothing beside JobFiles.
                session.Store.Files.Single(f => f.FileId == 405).FileName = "../Welcome.txt";
                var screen = session.Do("tap Training", "wait", Download + "Welcome.txt");
                Assert.DoesNotContain("opened file", screen);
                Assert.Contains("** alert: Error", screen);
                Assert.False(File.Exists(Path.Combine(session.DataDirectory, "storage", "Welcome.txt")));
                session.Do("answer OK");
            }
        }
    }
}
