/*
 * Checks sign-in, sign-out, token refresh and environment switching through Session, reading the
 * static App state, SecureStorage and the Session's Store after each step. A Session built with a
 * short token lifetime lets the refresh tests wait out the token with Thread.Sleep before the next
 * server call. One test redirects Console output to count the server's refresh replies and
 * restores it in finally.
 */
using System.Linq;
using System.Threading;
using SYLEMEX.Mobile.Configuration;
using Xamarin.Essentials;
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInOpensTheDashboardAndStoresTheSession()
        {
            using (var session = new Session())
            {
                // A wrong password stays on the login page with an error.
                var screen = session.SignIn("1001", "wrong");
                Assert.Contains("# Login to SYLEMEX", screen);
                Assert.Contains("Authentication failed.", screen);

                screen = session.SignIn("1001", "merch1");
                Assert.Contains("# Dashboard", screen);
                Assert.Equal(1001, App.User.Id);
                Assert.Equal("Merchandiser", App.Role);
                // Token and role persist in SecureStorage, and device info is recorded under the
                // user's id.
                Assert.Equal(App.Token, SecureStorage.GetAsync("Token").Result);
                Assert.Equal("Merchandiser", SecureStorage.GetAsync("Role").Result);
                Assert.True(session.Store.DeviceInfos.ContainsKey(1001));

                // Restart with a stored session skips the login page.
                Assert.Contains("# Dashboard", session.Restart());
            }
        }

        [Fact]
        public void AUserWhoseTokenHasNoRoleIsSignedIn()
        {
            using (var session = new Session())
            {
                // Clearing the role in the store yields a token with no role; sign-in must still
                // succeed.
                session.Store.Employee(1001).Role = null;
                Assert.Contains("# Dashboard", session.SignIn());
                Assert.Null(App.Role);
            }
        }

        [Fact]
        public void SignOutForgetsTheSessionAndTheNextUserSeesTheirOwnDashboard()
        {
            using (var session = new Session())
            {
                Assert.Contains("Unconfirmed (Services: 8)", session.SignIn("1001", "merch1"));
                Assert.Contains("# Login to SYLEMEX", session.Do("tap Logout"));
                Assert.Null(App.Token);

                // The admin's count is 1 against the merchandiser's 8, so nothing from the first
                // session carries over.
                Assert.Contains("Unconfirmed (Services: 1)", session.SignIn("2001", "admin1"));
                session.Do("tap Logout");

                // After logout a restart shows the login page with the last employee code filled
                // in.
                var screen = session.Restart();
                Assert.Contains("# Login to SYLEMEX", screen);
                Assert.Contains("[Employee Code: 2001]", screen);
            }
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedBeforeTheCall()
        {
            // Tokens last 2 seconds, so sleeping 2.5 seconds makes the current token invalid.
            using (var session = new Session(tokenLifetimeSeconds: 2))
            {
                session.SignIn();
                var expired = App.Token;
                Thread.Sleep(2500);
                Assert.False(new Services.Implementation.ApiAccessService().IsValidToken());

                // (DayOfWeek + 6) % 7 is the number of days since Monday: Wednesday (3) gives 2,
                // Sunday (0) gives 6.
                var monday = System.DateTime.Today.AddDays(-(((int)System.DateTime.Today.DayOfWeek + 6) % 7));
                // Previous needs a server call, so the token is refreshed first and the week shown
                // starts seven days before this Monday.
                var screen = session.Do("tap Previous", "wait");
                Assert.NotEqual(expired, App.Token);
                Assert.Contains($"{monday.AddDays(-7):yyyy-MM-dd} to", screen);
            }
        }

        [Fact]
        public void AFailedRefreshFailsTheCallWithoutLoggingWithoutEnd()
        {
            var console = System.Console.Out;
            var serverLog = new System.IO.StringWriter();
            try
            {
                using (var session = new Session(tokenLifetimeSeconds: 1))
                {
                    session.SignIn();
                    Thread.Sleep(1500);
                    // Emptying the refresh tokens makes every refresh answer 401.
                    session.Store.RefreshTokens.Clear();
                    // Console is redirected only now, so the count holds just the refreshes caused
                    // by Next.
                    System.Console.SetOut(serverLog);

                    session.Do("tap Next", "wait");
                    // The extra second lets any repeated refresh attempts reach the log before
                    // counting.
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                System.Console.SetOut(console);
            }
            var refreshes = serverLog.ToString().Split('\n').Count(l => l.Contains("user/refresh -> 401"));
            // At least one refresh was tried and at most four, so a failed refresh does not retry
            // without end.
            Assert.InRange(refreshes, 1, 4);
        }

        [Fact]
        public void TheSecurityCodeSwitchesTheEnvironment()
        {
            using (var session = new Session())
            {
                // Long-pressing Login opens a security code prompt, and 1111 is refused.
                session.Do("longpress Login", "type security code = 1111", "tap Ok");
                Assert.Contains("** alert: Error | Incorrect security code.", session.Screen);

                // 4826 is accepted and offers the environment choices, DEV among them.
                session.Do("answer OK", "type security code = 4826", "tap Ok");
                Assert.Contains("(DEV)", session.Screen);
                Assert.Contains("# Login to SYLEMEX (DEV)", session.Do("tap DEV"));
                Assert.Equal(EnvironmentModes.DEV, App.Mode);
                Assert.Contains("# Dashboard", session.SignIn("2001", "admin1"));

                // Switches to UAT and then back to PRODUCTION, whose title has no suffix, as the
                // newline after SYLEMEX shows.
                session.Do("tap Logout", "longpress Login", "type security code = 4826", "tap Ok", "tap UAT");
                session.Do("longpress Login", "type security code = 4826", "tap Ok");
                Assert.Contains("# Login to SYLEMEX\n", session.Do("tap PRODUCTION"));
                Assert.Equal(EnvironmentModes.PRODUCTION, App.Mode);
            }
        }
    }
}
