/*
 * Checks the first screen a new Session shows before anyone signs in.
 */
using Xunit;

namespace SYLEMEX.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheLoginPageWithoutFlyout()
        {
            using (var session = new Session())
            {
                Assert.Contains("# Login to SYLEMEX", session.Screen);
                Assert.Contains("[Employee Code: ]", session.Screen);
                Assert.Contains("(Login)", session.Screen);
                // Before sign-in the flyout offers no Dashboard entry.
                Assert.DoesNotContain("- Dashboard", session.Do("flyout"));
            }
        }
    }
}
