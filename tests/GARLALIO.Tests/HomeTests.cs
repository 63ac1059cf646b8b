/*
 * Exercises the home screen, notification bell, course pages, flyout menu and session timer
 * through a text-mode phone harness. Phone.LoggedIn() starts a signed-in session; Tap, Do, Type
 * and Answer drive the UI and return the rendered screen as text. Assertions check that text, the
 * server's recorded state (Activities, Logins, Notices) and values kept in Preferences. Each test
 * disposes its phone with using, so every test starts from its own session.
 */
using Backend;
using Xamarin.Essentials;
using Xunit;

namespace GARLALIO.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheMemberAndTheCourses_AndMarksTheBellForNewNotices()
        {
            using (var phone = Phone.LoggedIn())
            {
                var home = phone.Text;
                Assert.Contains("Amy Chen", home);
                // The photo URL is built from the test server's own address, so it holds whatever
                // port the harness picked.
                Assert.Contains($"img:{phone.Server.Address}/APP_Photo/3.png", home);
                Assert.Contains("img:http://media.example/flags/tw.svg", home);
                // Surrounding the value with newlines makes it match only a whole line, not a
                // digit run inside a longer number.
                Assert.Contains("\n320\n", home);
                // Splitting on the marker gives one more piece than there are matches, so four
                // pieces beyond the first means four course entries.
                Assert.Equal(4, home.Split("(Enter)").Length - 1);
                Assert.Contains("Take action to save insects around us", home);
                // FD35 in Yellow is the bell's marked state; the second test shows it switching to
                // F09C in White once notices are read.
                Assert.Contains("[2] img:icon:FD35 Yellow", home);
            }
        }

        [Fact]
        public void TheBell_IsMarkedOnlyWhileANoticeIsNewerThanTheLastSeen()
        {
            using (var phone = Phone.LoggedIn())
            {
                var held = phone.WatchMainThread();
                phone.Tap("icon:FD35");
                // Opening the notification list and coming back is enough to clear the mark.
                Assert.Contains("[2] img:icon:F09C White", phone.Do("back"));

                phone.Do("go TRanking");
                // Leaving the tab and returning must not bring the mark back while nothing newer
                // has arrived.
                Assert.Contains("[2] img:icon:F09C White", phone.Do("go Home"));

                // After the list was opened the last seen id is 7, as the notifications test
                // asserts; a notice with id 9 is newer, so the bell should turn yellow again on
                // the next visit to Home.
                phone.Server.State.Notices.Add(new Notice { id = 9, type = 2, sender = "Dan Smith", receiver = "13", showcaseid = 101, projectid = 17, at = DateTime.Now });
                phone.Do("go TRanking");
                Assert.Contains("[2] img:icon:FD35 Yellow", phone.Do("go Home"));
                // The collection from WatchMainThread must stay empty through all of the taps and
                // tab switches above.
                Assert.Empty(held);
            }
        }

        [Fact]
        public void EachCourse_OpensItsDetailAndLearningTasks_EnergyAlsoItsTools()
        {
            using (var phone = Phone.LoggedIn())
            {
                var expected = new[] { "Introduce your Energy Hero Team", "Team Introductions", "Ice-breaking", "Team Introduction" };
                for (int course = 1; course <= 4; course++)
                {
                    // The index picks the nth "(Enter)" link, so course 1 uses the first one and
                    // course 4 uses the fourth.
                    var detail = phone.Tap("(Enter)", course - 1);
                    Assert.Contains("(Learning Tasks)", detail);
                    // Only the first course offers Learning Tools; for the other three the link
                    // must be absent.
                    Assert.Equal(course == 1, detail.Contains("(Learning Tools)"));
                    // The view is recorded server-side with the course number as a string, for
                    // example "3" for the third course.
                    Assert.Contains(phone.State.Activities, a => a.kind == "CourseView" && a.username == "amy_chen" && a.detail == course.ToString());

                    var tasks = phone.Tap("(Learning Tasks)");
                    Assert.Contains("Learning Tasks", tasks);
                    Assert.Contains(expected[course - 1], tasks);
                    Assert.Contains("(Learning Tasks)", phone.Tap("icon:F141"));
                    // Two back taps are needed: tasks to detail, then detail to HomePage.
                    Assert.StartsWith("== HomePage ==", phone.Tap("icon:F141"));
                }

                phone.Tap("(Enter)");
                var tools = phone.Tap("(Learning Tools)");
                Assert.StartsWith("== TopicCanvas ==", tools);
                Assert.StartsWith("== EnergycourseTask ==", phone.Tap("Cube Challenge"));
                Assert.StartsWith("== TopicCanvas ==", phone.Tap("icon:F141"));
                Assert.StartsWith("== Energycoursedetail ==", phone.Tap("icon:F141"));
            }
        }

        [Fact]
        public void Notifications_ReadPerType_MarkNewOnes_AndOpenTheirShowcase()
        {
            using (var phone = Phone.LoggedIn())
            {
                var list = phone.Tap("icon:FD35");
                Assert.StartsWith("== notification ==", list);
                Assert.Contains(phone.State.Activities, a => a.kind == "NotificationRecord" && a.username == "amy_chen");
                Assert.Contains("【New Artifact】 | In your course, there is a new artifact uploads by the team,Eco Warriors. | ", list);
                Assert.Contains("【New Comment】 | In your course, Dan Smith replies to your team's artifact. | ", list);
                Assert.Contains("【New Response】 | Carla Gomez replies to your comment. | ", list);
                // Six lines end with " | New" because the harness's notices are all newer than
                // anything seen so far.
                Assert.Equal(6, list.Split('\n').Count(l => l.EndsWith(" | New")));
                // Opening the list stores the highest notice id, 7, as the last seen one.
                Assert.Equal("7", Preferences.Get("noticeid", null));

                var showcase = phone.Tap("New Response");
                Assert.StartsWith("== ShowcaseContent ==", showcase);
                Assert.Contains("Clean River Poster", showcase);

                phone.Tap("icon:F141");
                phone.Do("back");
                // Reopening the list after that visit marks nothing as new.
                Assert.DoesNotContain(phone.Tap("icon:F09C").Split('\n'), l => l.EndsWith(" | New"));

                // While the API fails, opening a showcase shows a network alert, and it must be
                // dismissed before the app can retry.
                phone.FailApi();
                Assert.Contains("Unable to connect to the network", phone.Tap("New Response"));
                phone.Answer("OK");
                phone.FailApi(false);
                Assert.StartsWith("== ShowcaseContent ==", phone.Tap("New Response"));
            }
        }

        [Fact]
        public void AfterHomeFailedToLoad_TheBellOpensAnEmptyList()
        {
            // Nothing listens on port 9 here, so loading Home fails and raises an alert, which is
            // answered on the next line.
            using (var phone = Phone.Start(remembered: "amy_chen", api: "http://127.0.0.1:9"))
            {
                phone.Answer("OK");
                Assert.StartsWith("== notification ==", phone.Tap("icon:F09C"));
                // The bell still opens an empty list without recording any screen errors, even
                // though no notices were loaded.
                Assert.Empty(phone.Screen.Errors);
            }
        }

        [Fact]
        public void GoToLorrolio_OpensTheBrowser()
        {
            using (var phone = Phone.LoggedIn())
            {
                Assert.StartsWith("== flyout ==", phone.Do("menu"));
                var browser = phone.Tap("Go To LORROLIO");
                Assert.StartsWith("== browser ==", browser);
                Assert.Contains("url: http://portal.example/#signandaffiliate", browser);
            }
        }

        [Fact]
        public void Logout_RecordsIt_ForgetsTheAccount_AndShowsTheLoginScreen()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("menu");
                Assert.StartsWith("== LoginPage ==", phone.Tap("Logout"));
                // Logout is stored as login type 2, and the session start as type 1.
                Assert.Contains(phone.State.Logins, l => l.username == "amy_chen" && l.type == 2);
                Assert.Null(Preferences.Get("Account", null));
            }
            // A fresh process with no remembered Account must start on LoginPage, which shows that
            // the logout was persisted.
            Phone.NewProcess();
            using (var screen = Xamarin.Forms.Platform.TextMode.Screen.Start(() => new App()))
                Assert.StartsWith("== LoginPage ==", screen.Text);
        }

        [Fact]
        public void AfterLogout_AnotherMemberLogsInUnderTheirOwnName()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("menu");
                phone.Tap("Logout");
                phone.Login("carla_gomez", "carla2024");
                Assert.Contains("carla_gomez", phone.Do("menu"));
                phone.Do("back");
                phone.Do("go Showcase");
                phone.Tap("| Clean River Poster |");
                phone.Type("Add Comment", "Hello");
                phone.Tap("icon:F48A");
                // The comment notice names Carla, so after the new login the new member's identity
                // is used, not Amy's.
                Assert.Equal("Carla Gomez", phone.State.Notices.Last().sender);
            }
        }

        [Fact]
        public void StayTime_IsSentEvery35sWhileLoggedIn_AndStopsAfterLogout()
        {
            using (var phone = Phone.LoggedIn())
            {
                var session = phone.State.Logins.Last(l => l.username == "amy_chen" && l.type == 1);
                // Elapse moves the harness clock; Until then waits for the stay update, which
                // arrives on its own, to reach 35 and then 70.
                phone.Screen.Elapse(TimeSpan.FromSeconds(35));
                Phone.Until(() => session.stay == 35);
                phone.Screen.Elapse(TimeSpan.FromSeconds(35));
                Phone.Until(() => session.stay == 70);

                phone.Do("menu");
                phone.Tap("Logout");
                phone.Screen.Elapse(TimeSpan.FromSeconds(70));
                // The short sleep gives any timer still running a chance to report before the
                // count is checked to be unchanged at 70.
                Thread.Sleep(300);
                Assert.Equal(70, session.stay);
            }
        }

        [Fact]
        public void TheMenuButtonOfEachTab_OpensTheFlyout()
        {
            using (var phone = Phone.LoggedIn())
            {
                // Every one of the seven tabs must open the same flyout, with the user's name and
                // a Logout entry.
                foreach (var tab in new[] { "Home", "TRanking", "IRanking", "Showcase", "Search Members", "Contact Us", "Settings" })
                {
                    phone.Do("go " + tab);
                    var flyout = phone.Tap("icon:F35C");
                    Assert.StartsWith("== flyout ==", flyout);
                    Assert.Contains("amy_chen", flyout);
                    Assert.Contains("] Logout", flyout);
                    phone.Do("back");
                }
            }
        }
    }
}
