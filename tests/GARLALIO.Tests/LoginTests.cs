/*
 * Drives the login page through the Phone harness. Each test starts the app with a cleared
 * preference store and its own backend server. A successful login is checked three ways: the home
 * screen text, a type-1 login record in the server state, and the remembered "Account" and
 * "noticeid" preferences. Refused and unreachable logins must leave the login page usable and keep
 * no account.
 */
using Xamarin.Essentials;
using Xunit;

namespace GARLALIO.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LogInByUsername_RecordsTheLoginAndRemembersTheAccount()
        {
            using (var phone = Phone.Start())
            {
                var home = phone.Login("amy_chen", "amy2024");

                Assert.StartsWith("== HomePage ==", home);
                Assert.Contains("Amy Chen", home);
                // The one-minute lower bound on at limits the match to a record written during
                // this test, not one already in the seeded state.
                Assert.Contains(phone.State.Logins, l => l.username == "amy_chen" && l.type == 1 && l.at > DateTime.Now.AddMinutes(-1));
                Assert.Equal("amy_chen", Preferences.Get("Account", null));
                Assert.Equal("0", Preferences.Get("noticeid", null));
            }
        }

        [Fact]
        public void LogInByEmail_TheServerAnswersTheUsername()
        {
            using (var phone = Phone.Start())
            {
                var home = phone.Login("carla.gomez@example.edu", "carla2024");

                Assert.StartsWith("== HomePage ==", home);
                Assert.Contains("Carla Gomez", home);
                // The account preference holds the username, not the typed email, so the app must
                // take the username from the server's answer.
                Assert.Equal("carla_gomez", Preferences.Get("Account", null));
                Assert.Contains(phone.State.Logins, l => l.username == "carla_gomez" && l.type == 1 && l.at > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void RefusedLogins_SayWhyAndStayOnTheLoginPage()
        {
            using (var phone = Phone.Start())
            {
                // Each refusal is an alert, and Answer("OK") returns the screen behind it. The
                // checks follow the app's order: an empty username first, then an empty password,
                // then a wrong password.
                var alert = phone.Tap("GO!");
                Assert.Contains("Please enter the ID/Username.", alert);
                Assert.StartsWith("== LoginPage ==", phone.Answer("OK"));

                phone.Type("USERNAME", "amy_chen");
                Assert.Contains("Please enter the password.", phone.Tap("GO!"));
                phone.Answer("OK");

                phone.Type("PASSWORD", "wrong");
                Assert.Contains("The account doesn't exist or the password is wrong.", phone.Tap("GO!"));
                phone.Answer("OK");

                alert = phone.Login("henry_ward", "henry2024");
                Assert.Contains("does not exist in 《IXVIBEX Cyber Academy》", alert);
                Assert.StartsWith("== LoginPage ==", phone.Answer("OK"));
                // After four refusals no account is remembered, and no login in the last minute is
                // recorded, so none of the refused attempts wrote one.
                Assert.Null(Preferences.Get("Account", null));
                Assert.DoesNotContain(phone.State.Logins, l => l.at > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void WithTheApiUnreachable_TheLoginPageStaysUsable()
        {
            // GARLALIO_API is pointed at an address the test expects to be unreachable, instead of
            // the test server.
            using (var phone = Phone.Start(api: "http://127.0.0.1:9"))
            {
                Assert.Contains("Unable to connect to the network", phone.Login("amy_chen", "amy2024"));
                var screen = phone.Answer("OK");
                Assert.StartsWith("== LoginPage ==", screen);
                // After the network alert the loading state must be gone. The GO! line must carry
                // a "[n]" number again, which Phone.Number gives only to tappable lines, so the
                // button can be used once more.
                Assert.DoesNotContain("loading:", screen);
                Assert.Matches(@"\[\d+\] img:icon:F135 White \| GO!", screen);
                Assert.Null(Preferences.Get("Account", null));
            }
        }

        [Fact]
        public void ForgetPasswordOrSignUp_OpensTheAcademyPageOnlyOnYes()
        {
            using (var phone = Phone.Start())
            {
                Assert.Contains("Will open your browser and go to the IXVIBEX Cyber Academy", phone.Tap("Sign up"));
                // NO only closes the prompt; no browser screen opens.
                Assert.StartsWith("== LoginPage ==", phone.Answer("NO"));

                phone.Tap("Forget Password?");
                // Forget Password? asks the same question, and YES opens the browser screen;
                // "back" then returns to the login page.
                var browser = phone.Answer("YES");
                Assert.StartsWith("== browser ==", browser);
                Assert.Contains("url: http://portal.example/academy/#signandaffiliate", browser);
                Assert.StartsWith("== LoginPage ==", phone.Do("back"));
            }
        }
    }
}
