/*
 * Starts the app with no stored sign-in and expects StartPage to show with no alert raised.
 */
using Xunit;

namespace ValleRo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void Without_a_stored_sign_in_the_app_stays_on_the_start_page()
        {
            Start();
            var screen = Run("screen");
            Assert.Contains("== StartPage", screen);
            Assert.DoesNotContain("ALERT", screen);
        }
    }
}
