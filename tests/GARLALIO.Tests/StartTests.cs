/*
 * Checks what a newly started phone first shows: a login form with empty username and password
 * fields when no account is remembered, or else the home page showing the account's name.
 */
using Xunit;

namespace GARLALIO.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoginScreenOpens_OrHomeWithARememberedAccount()
        {
            using (var phone = Phone.Start())
            {
                var screen = phone.Text;
                Assert.StartsWith("== LoginPage ==", screen);
                Assert.Contains("<USERNAME: >", screen);
                Assert.Contains("<PASSWORD: >", screen);
                Assert.Contains("GO!", screen);
            }
            // The first phone is disposed before this one starts, so the two cases run on separate
            // instances.
            using (var phone = Phone.Start(remembered: "amy_chen"))
            {
                var screen = phone.Text;
                Assert.StartsWith("== HomePage ==", screen);
                Assert.Contains("Amy Chen", screen);
                Assert.Contains("tabs: Home* | TRanking | IRanking | Showcase", screen);
            }
        }
    }
}
