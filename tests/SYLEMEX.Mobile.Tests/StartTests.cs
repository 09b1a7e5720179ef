using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheLoginPageWithItsFlyout()
        {
            using (var session = new Session())
            {
                Assert.Contains("# Login to SYLEMEX", session.Screen);
                Assert.Contains("[Employee Code: ]", session.Screen);
                Assert.Contains("(Login)", session.Screen);

                var flyout = session.Do("flyout");
                Assert.Contains("- Dashboard\n- Schedule\n- Orders\n- Scanner settings\n- File Management\n- Charges\n- Invoices\n- Logout", flyout);
                Assert.Contains("App Version: 1.0", flyout);
            }
        }
    }
}
