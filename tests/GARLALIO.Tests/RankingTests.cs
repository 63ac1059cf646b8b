/*
 * Covers the team and individual ranking tabs: order and shared ranks, expanding a team's week,
 * switching course, the charts and the list sorted by login count or stay time, member search, and
 * behaviour when the API fails. Expected figures come from the server state or its JSON answers
 * rather than fixed numbers, so the tests follow the seed. Several tests route API calls through
 * WatchMainThread's relay. They end by asserting that no request found the app's main thread
 * blocked while waiting on that same request.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARLALIO.Tests
{
    public class RankingTests
    {
        /// <summary>
        /// First throws when no line has the prefix, which fails the test at this point.
        /// </summary>
        static string Line(string screen, string startsWith) => screen.Split('\n').First(l => l.StartsWith(startsWith));

        /// <summary>The Totals column of the ranking list, below the member's own row.</summary>
        static List<int> ListTotals(string screen) => screen.Split('\n').Where(l => l.StartsWith("[") && l.Contains(" | img:icon:F1D9 Black")).Skip(1).Select(l => int.Parse(l.Split(" | ")[2])).ToList();

        /// <summary>
        /// Returns the line just after the one exactly equal to label, since the week panel prints
        /// each value on its own line below its label. If the label is missing or last, First
        /// throws.
        /// </summary>
        static string After(string screen, string label) => screen.Split('\n').SkipWhile(l => l != label).Skip(1).First();

        [Fact]
        public void TeamRanking_OrdersByPoints_SharesEqualRanks_AndExpandsATeamsWeek()
        {
            using (var phone = Phone.LoggedIn())
            {
                var ranking = phone.Do("go TRanking");
                Assert.Contains(phone.State.Activities, a => a.kind == "TeamPageView" && a.username == "amy_chen");
                // Teams with equal points share a rank, and the next team takes the following
                // number without a gap: two teams at 2 are followed by 3, not 4. The "[4]" to
                // "[6]" numbers also fix their positions as tappable rows.
                Assert.Contains("1 | Green Guardians | img:icon:F142\n[4] 2 | Eco Warriors | img:icon:F142\n[5] 2 | Planet Pals | img:icon:F142\n[6] 3 | River Keepers", ranking);

                // Tapping a team row expands its week panel and swaps its row icon. Each value
                // must equal the matching field of the server's TeamRanking answer for team 15 in
                // course 17.
                var week = phone.Tap("Planet Pals");
                Assert.Contains("2 | Planet Pals | img:icon:F140", week);
                Assert.Contains("This Week's Team Activity of Planet Pals", week);
                var server = JObject.Parse(phone.Api("/api/TeamRanking?teamID=15&projectID=17"));
                Assert.Equal((string)server["login"], After(week, "Frequency of Login："));
                Assert.Equal((string)server["artifact"], After(week, "Feedback on Artifact："));
                Assert.Equal((string)server["received"], After(week, "Feedback Received："));
                Assert.Equal((string)server["forum"], After(week, "Message in Forum："));
                Assert.Equal((string)server["mail"], After(week, "Mail Received："));

                // A second tap on the same row collapses the panel and restores the first icon.
                var collapsed = phone.Tap("Planet Pals");
                Assert.DoesNotContain("This Week's Team Activity", collapsed);
                Assert.Contains("2 | Planet Pals | img:icon:F142", collapsed);
            }
        }

        [Fact]
        public void CourseSelection_SwitchesTheCourse_AndClosingWithoutAChoiceEmptiesIt()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("go TRanking");
                // The course label opens a chooser popup. Choosing another course shows only that
                // course's teams and records a TeamChoose activity with detail "18".
                Assert.StartsWith("== popup ChooseCourse ==", phone.Tap("R.E.A.C.T. : Energy"));
                var course = phone.Tap("Environment Healing");
                Assert.Contains("[2] Environment Healing | ", course);
                Assert.Contains("1 | Solar Sparks", course);
                Assert.Contains("2 | Wind Riders", course);
                Assert.DoesNotContain("Green Guardians", course);
                Assert.Contains(phone.State.Activities, a => a.kind == "TeamChoose" && a.detail == "18");

                phone.Tap("Environment Healing");
                // Opening the chooser again and closing it through icon:F156 without a choice
                // resets the label to "Course Selection" and empties the list.
                var none = phone.Tap("icon:F156");
                Assert.Contains("[2] Course Selection | ", none);
                Assert.DoesNotContain("Solar Sparks", none);
            }
        }

        [Fact]
        public void WithTheApiFailing_TheRankingTabsStayUp()
        {
            using (var phone = Phone.LoggedIn())
            {
                // FailApi makes every later API call fail with an error status. Each tab then
                // shows one alert and stays open, and toggling Time and Month must log no screen
                // errors.
                phone.FailApi();
                phone.Do("go TRanking");
                Assert.StartsWith("== RankPage ==", phone.Answer("OK"));
                phone.Do("go IRanking");
                phone.Answer("OK");
                Assert.Contains("[2] Frequency | ", phone.Tap("Time"));
                phone.Tap("(Month)");
                Assert.Empty(phone.Screen.Errors);
            }
        }

        [Fact]
        public void IndividualRanking_ShowsOwnRankChartsAndList_TimeAndFrequencyResort()
        {
            using (var phone = Phone.LoggedIn("carla_gomez", "carla2024"))
            {
                // The relay is set up before the tab opens, so the tab's own first loads are
                // watched too.
                var held = phone.WatchMainThread();
                var time = phone.Do("go IRanking");
                Assert.Contains(phone.State.Activities, a => a.kind == "IndividualView" && a.username == "carla_gomez");
                var logins = phone.State.LoginCount("carla_gomez");
                Assert.Contains($"[8] 2 | Carla Gomez | {logins} | ", time);
                // "[8]" is the member's own row, and the same rank and login count must appear
                // again in the list that starts at "[9]".
                Assert.Contains($"] 2 | Carla Gomez | {logins} | ", time.Substring(time.IndexOf("[9]")));
                var month = new[] { "Jan.", "Feb.", "Mar.", "Apr.", "May", "Jun.", "Jul.", "Aug.", "Sep.", "Oct", "Nov.", "Dec." }[DateTime.Today.Month - 1];
                // The chart line ends with the current month's label, which must show this
                // member's type-1 logins in this month and year.
                Assert.Matches($@"^chart: (\S+=\d+, )*{Regex.Escape(month)}={phone.State.Logins.Count(l => l.username == "carla_gomez" && l.type == 1 && l.at.Month == DateTime.Today.Month && l.at.Year == DateTime.Today.Year)}$", Line(time, "chart: "));
                var totals = ListTotals(time);
                // ListTotals skips the member's own row, so only the list below must be in
                // descending order.
                Assert.Equal(totals.OrderByDescending(t => t), totals);

                var frequency = phone.Tap("Time");
                Assert.Contains("[2] Frequency | ", frequency);
                var stay = phone.State.StayTotal("carla_gomez");
                var durations = ListTotals(frequency);
                Assert.Equal(durations.OrderByDescending(t => t), durations);
                // The expected rank is the member's 1-based position in the descending stay
                // totals. For example, with totals 900, 600, 450 and a stay of 600, the rank is 2.
                // IndexOf finds the first equal value, so a tie takes the better rank.
                var place = durations.IndexOf(stay) + 1;
                Assert.Contains($"[8] {place} | Carla Gomez | {stay} | ", frequency);
                // Tapping the sort label again switches it back from Frequency to Time.
                Assert.StartsWith("[2] Time | ", Line(phone.Tap("Frequency"), "[2] "));

                var today = DateTime.Today.ToString("MM/dd");
                Assert.Contains(today + "=", Line(phone.Tap("(Month)"), "chart: "));
                var week = Line(phone.Tap("(Week)"), "chart: ");
                Assert.Contains(today + "=", week);
                // The Week chart includes today but not the same weekday a week earlier, so it
                // spans at most seven days ending today.
                Assert.DoesNotContain(DateTime.Today.AddDays(-7).ToString("MM/dd") + "=", week);
                Assert.Empty(held);
            }
        }

        [Fact]
        public void IndividualRankingSearch_NeedsThreeCharacters_OffersMatches_AndShowsTheChosenMember()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("go IRanking");
                var held = phone.WatchMainThread();
                // A two-character keyword is refused with an alert, and a keyword with no match
                // gets a notice closed with "Done".
                phone.Type("Username / FirstName", "be");
                Assert.Contains("Keyword must be at least 3 characters", phone.Tap("icon:F016"));
                phone.Answer("OK");

                phone.Type("Username / FirstName", "zzz");
                var nothing = phone.Tap("icon:F016");
                Assert.Contains("- There is no matching data for your query", nothing);
                phone.Answer("Done");

                // The uppercase keyword still finds the member. The Individual_Search activity
                // records the keyword as typed.
                phone.Type("Username / FirstName", "LEE");
                var sheet = phone.Tap("icon:F016");
                Assert.StartsWith("== action sheet ==", sheet);
                Assert.Contains("- Ben Lee(ben_lee)", sheet);
                Assert.Contains(phone.State.Activities, a => a.kind == "Individual_Search" && a.detail == "LEE");

                var ben = phone.Answer("Ben Lee(ben_lee)");
                Assert.Contains(phone.State.Activities, a => a.kind == "Individual_SearchDetail" && a.detail == "ben_lee");
                var list = ben.Substring(ben.IndexOf("[9]"));
                // The expected rank is the number of list lines above the chosen member's row plus
                // one, counted from "[9]". Three lines above gives rank 4. Row "[8]" must then
                // show the chosen member.
                var place = list.Split('\n').TakeWhile(l => !l.Contains("| Ben Lee |")).Count() + 1;
                Assert.Contains($"[8] {place} | Ben Lee | {phone.State.LoginCount("ben_lee")} | ", ben);
                Assert.Empty(held);
            }
        }

        [Fact]
        public void AnIndividualRankingRow_OpensTheMemberPopup()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("go IRanking");
                var held = phone.WatchMainThread();
                // Tapping a list row opens the member popup and records an
                // Individual_InformationView activity. icon:F156 closes it back to the ranking
                // page.
                var popup = phone.Tap("| Dan Smith |");
                Assert.StartsWith("== popup SearchMemberPopupPage ==", popup);
                Assert.Contains("Teacher", popup);
                Assert.Contains("dan.smith@example.edu", popup);
                Assert.Contains(phone.State.Activities, a => a.kind == "Individual_InformationView" && a.detail == "dan_smith");
                Assert.StartsWith("== IndividualRankingPage ==", phone.Tap("icon:F156"));
                Assert.Empty(held);
            }
        }
    }
}
