/*
 * Covers the Showcase tab and a showcase's pages: list order, week and team filters, opening
 * another course, comments at three levels with their notices, opening the artifact, and the two
 * scoring forms. Expected lists and sums come from the server state, so each check follows the
 * seed. Failing-API steps check that the pages stay up and say so. The later successful submits
 * run through WatchMainThread's relay, which records any request that found the main thread
 * blocked.
 */
using GARLALIO.Views.作品集頁;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace GARLALIO.Tests
{
    public class ShowcaseTests
    {
        /// <summary>
        /// Play and Lock each hold one character that the screen prints inside parentheses; Tap
        /// finds the lines carrying them.
        /// </summary>
        const string Play = "(\uF144)", Lock = "(\uF023)";

        /// <summary>
        /// Showcase rows are the lines holding "/SDGs/HW/"; the field after the first " | " is the
        /// title.
        /// </summary>
        static List<string> Titles(string screen) => screen.Split('\n').Where(l => l.Contains("/SDGs/HW/")).Select(l => l.Split(" | ")[1]).ToList();

        /// <summary>Opens the showcase of that title from the Showcase tab's course 17.</summary>
        static string Open(Phone phone, string title)
        {
            // Going to the Showcase tab first lets Open be called from any screen. The title is
            // bounded by " | " so it can't match a longer title that contains it.
            phone.Do("go Showcase");
            return phone.Tap("| " + title + " |");
        }

        [Fact]
        public void Showcases_NewHotWeekAndTeam_OfTheChosenCourse()
        {
            using (var phone = Phone.LoggedIn())
            {
                var byUpload = phone.Do("go Showcase");
                var course17 = phone.State.Showcases.Where(s => phone.State.CourseOf(s) == 17).ToList();
                // The default list and NEW are both ordered newest upload first, and Hot by view
                // count. Each list is compared in full order against course 17 in the state.
                Assert.Equal(course17.OrderByDescending(s => s.at).Select(s => s.hwTitle), Titles(byUpload));
                Assert.Equal(course17.OrderByDescending(s => s.viewCount).Select(s => s.hwTitle), Titles(phone.Tap("(Hot)")));
                Assert.Equal(course17.OrderByDescending(s => s.at).Select(s => s.hwTitle), Titles(phone.Tap("(NEW)")));

                phone.Tap("(Week)");
                var week2 = phone.Tap("(Week2)");
                // Order within a week isn't asserted, so both sides are sorted by title before
                // comparing.
                Assert.Equal(course17.Where(s => s.weekID == 2).Select(s => s.hwTitle).OrderBy(t => t), Titles(week2).OrderBy(t => t));
                phone.Tap("(Week)");
                // The (Week) line must be tapped again to reopen the week list before another week
                // is chosen.
                Assert.Contains("No showcase", phone.Tap("(Week9)"));

                phone.Tap("(TEAM)");
                var team = phone.Tap("(Green Guardians)");
                Assert.StartsWith("== EachTeamVideo ==", team);
                Assert.Contains("Green Guardians\nLeader : \namy_chen\n", team);
                var mine = course17.Where(s => s.teamID == 13).ToList();
                // From the leader's line on, the values sit on every second line. Skip(1) drops
                // the leader line itself, and Take(3) gives the average rubric score, total views
                // and total comments.
                var totals = team.Split('\n').SkipWhile(l => l != "amy_chen").Where((l, i) => i % 2 == 0).Skip(1).Take(3);
                // The average uses integer division, so rubric totals of 7 and 8 over two works
                // give 15 / 2 = 7.
                Assert.Equal(new[] { mine.Sum(s => s.rubricTotalScore) / mine.Count, mine.Sum(s => s.viewCount), mine.Sum(s => s.showcaseCommentCount) }.Select(n => n.ToString()), totals);
                // The team's works are numbered from 1 and start at tappable line "[2]".
                Assert.StartsWith("[2] 1 | Clean River Poster", team.Split('\n').First(l => l.StartsWith("[2]")));
                Assert.StartsWith("== ShowcaseContent ==", phone.Tap("Interview with a Fisherman"));
            }
        }

        [Fact]
        public void AnotherCourse_IsUnlocked_AndACourseWithoutWorksSaysSo()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("go Showcase");
                // Tap's skip counts only lines holding Lock. Skip 0 opens course 18, and skip 2,
                // the third such line, opens a course with no works.
                var course18 = phone.Tap(Lock);
                Assert.Equal(phone.State.Showcases.Where(s => phone.State.CourseOf(s) == 18).Select(s => s.hwTitle), Titles(course18));
                Assert.Contains("No showcase", phone.Tap(Lock, 2));
            }
        }

        [Fact]
        public void Comments_PostAndReplyAtEachLevel_AndNotify()
        {
            using (var phone = Phone.LoggedIn())
            {
                var showcase = Open(phone, "Clean River Poster");
                Assert.Contains("School : \nJianguo High School", showcase);
                // The comment count shown must equal the showcase's showcaseCommentCount in the
                // state.
                Assert.Contains($"{phone.State.Showcases.Single(s => s.showcaseid == 101).showcaseCommentCount} Comments", showcase);
                Assert.Contains("| Carla Gomez | ", showcase);

                phone.Type("Add Comment", "Lovely river");
                var posted = phone.Tap("icon:F48A");
                // A new comment appears as the first line with a profile photo. Its notice is type
                // 2, addressed to receiver "13" for team 13, with the poster's full name as
                // sender.
                Assert.Contains("| Amy Chen | ", posted.Split('\n').First(l => l.Contains("/APP_Photo/")));
                Assert.Contains("Lovely river", posted.Split('\n').First(l => l.Contains("/APP_Photo/")));
                Assert.Contains(phone.State.Notices, n => n.type == 2 && n.receiver == "13" && n.showcaseid == 101 && n.sender == "Amy Chen");

                var first = phone.Tap("Beautiful colours");
                Assert.StartsWith("== FirstComment ==", first);
                Assert.Contains("Thank you! We painted it by hand.", first);
                phone.Type("Add Comment", "We used river water");
                // A first-level reply sends a type 3 notice to the commenter's username. It is
                // stored as comment type 2 replying to comment "1".
                var replied = phone.Tap("icon:F48A");
                Assert.Contains("We used river water", replied.Split('\n').First(l => l.Contains("/APP_Photo/3.png |")));
                Assert.Contains(phone.State.Notices, n => n.type == 3 && n.receiver == "carla_gomez" && n.showcaseid == 101);
                Assert.Contains(phone.State.Comments, c => c.commentType == 2 && c.commentContent == "We used river water" && c.commentReplyID == "1");

                var second = phone.Tap("Thank you! We painted it by hand.");
                Assert.StartsWith("== SecondComment ==", second);
                Assert.Contains("Which paints did you use?", second);
                phone.Type("Add Comment", "Acrylics");
                // A second-level reply is stored as type 3, replying to comment "2" below comment
                // "1".
                Assert.Contains("\nAcrylics\n", phone.Tap("icon:F48A"));
                Assert.Contains(phone.State.Comments, c => c.commentType == 3 && c.commentContent == "Acrylics" && c.commentReplyID == "2" && c.commentBelowID == "1");
            }
        }

        [Fact]
        public void WithTheApiFailing_TheCommentPagesStayUp_AndAFailedPostSaysSo()
        {
            using (var phone = Phone.LoggedIn())
            {
                Open(phone, "Clean River Poster");
                phone.Tap("Beautiful colours");
                // The API starts failing only after both comment pages are open. Each level's post
                // then shows a network alert, and each "back" pops exactly one comment page.
                phone.FailApi();
                Assert.StartsWith("== SecondComment ==", phone.Tap("Thank you! We painted it by hand."));
                phone.Type("Add Comment", "Acrylics");
                Assert.Contains("Unable to connect to the network", phone.Tap("icon:F48A"));
                phone.Answer("OK");

                Assert.StartsWith("== FirstComment ==", phone.Do("back"));
                phone.Type("Add Comment", "We used river water");
                Assert.Contains("Unable to connect to the network", phone.Tap("icon:F48A"));
                phone.Answer("OK");

                Assert.StartsWith("== ShowcaseContent ==", phone.Do("back"));
                phone.Type("Add Comment", "Lovely river");
                Assert.Contains("Unable to connect to the network", phone.Tap("icon:F48A"));
                // The last alert is left open, and still no screen error may have been logged.
                Assert.Empty(phone.Screen.Errors);
            }
        }

        [Fact]
        public void TheArtifact_OpensAsPhotoVideoOrInTheBrowser()
        {
            var portrait = 0;
            // VideoPlay sends ToPortrait when it closes. The count starts at zero and rises once
            // for the icon:F156 close and once for "back", giving 1 and then 2.
            MessagingCenter.Subscribe<VideoPlay>(this, "ToPortrait", page => portrait++);
            using (var phone = Phone.LoggedIn())
            {
                Open(phone, "Clean River Poster");
                var photo = phone.Tap(Play);
                // The three works' files are a png, an mp4 and a pdf. Play opens them as a photo
                // screen, the VideoPlay page and the browser.
                Assert.StartsWith("== photo ==", photo);
                Assert.Contains("url: http://files.example/HW/hw17_13_1.png", photo);
                phone.Do("back");

                // icon:F141 leaves ShowcaseContent before Open goes to the tab again.
                phone.Tap("icon:F141");
                Open(phone, "Interview with a Fisherman");
                var video = phone.Tap(Play);
                Assert.StartsWith("== VideoPlay ==", video);
                Assert.Contains("Interview with a Fisherman", video);
                Assert.Contains("video: http://files.example/HW/hw17_13_2.mp4", video);
                Assert.StartsWith("== ShowcaseContent ==", phone.Tap("icon:F156"));
                Assert.Equal(1, portrait);
                phone.Tap(Play);
                Assert.StartsWith("== ShowcaseContent ==", phone.Do("back"));
                Assert.Equal(2, portrait);

                phone.Tap("icon:F141");
                Open(phone, "Soil Health Report");
                var browser = phone.Tap(Play);
                Assert.StartsWith("== browser ==", browser);
                Assert.Contains("url: http://files.example/HW/hw17_15_2.pdf", browser);
            }
        }

        [Fact]
        public void ARubricWeek_IsScoredQuestionByQuestion_Once()
        {
            using (var phone = Phone.LoggedIn())
            {
                Open(phone, "Clean River Poster");
                var rubric = phone.Tap("icon:F4F0");
                Assert.StartsWith("== Rubric ==", rubric);
                Assert.Contains("How clearly does the artifact describe the environmental problem?\nTopic : \nProblem", rubric);
                // The rubric has three questions, and the counter reads "1 / 3" on the first.
                Assert.Contains("1\n / \n3", rubric);

                // Submitting with questions unanswered warns, and "Continue" keeps the form open.
                Assert.Contains("You have not completed the score yet !", phone.Tap("(Submit)"));
                phone.Answer("Continue");

                // Tap's skip counts only unchecked "[ ]" lines, and one question shows one "[x]"
                // at a time. The stored 2, 4, 1 follow from this. Question 1 gets its second
                // option. On question 2, Original (third) is checked first; with it checked, skip
                // 2 lands on the fourth option, Striking, replacing it. Question 3 gets its first
                // option.
                phone.Tap("[ ]", 1);
                phone.Tap("Next");
                var second = phone.Tap("[ ]", 2);
                Assert.Contains("2\n / \n3", second);
                Assert.Contains("[x]\nOriginal", second);
                phone.Tap("Next");
                phone.Tap("[ ]", 0);
                var back = phone.Tap("Previous");
                Assert.Contains("[x]\nOriginal", back);
                phone.Tap("[ ]", 2);
                Assert.Contains("[ ]\nOriginal", phone.Text);
                Assert.Contains("[x]\nStriking", phone.Text);
                phone.Tap("Next");

                phone.FailApi();
                // The failed submit shows an alert and keeps the answers, so the next submit,
                // routed through the relay, sends them unchanged.
                Assert.Contains("Unable to connect to the network", phone.Tap("(Submit)"));
                phone.Answer("OK");
                var held = phone.WatchMainThread();
                Assert.Contains("Thank you for your invaluable feedback!", phone.Tap("(Submit)"));
                Assert.Empty(held);
                Assert.StartsWith("== ShowcaseContent ==", phone.Answer("OK"));
                var answer = phone.State.RubricAnswers.Single(a => a.username == "amy_chen" && a.showcaseid == 101);
                Assert.Equal(new[] { 2, 4, 1 }, answer.answers.Take(3));

                // After one stored answer, opening the rubric again reports it finished instead of
                // showing the form.
                Assert.Contains("You have finished the rubric", phone.Tap("icon:F4F0"));
            }
        }

        [Fact]
        public void OtherWeeks_AreScoredOnFivePoints_Once()
        {
            using (var phone = Phone.LoggedIn())
            {
                Open(phone, "Soil Health Report");
                // With NetworkAccess set to None, opening the scale is refused with the same
                // network alert before any page opens.
                Connectivity.NetworkAccess = NetworkAccess.None;
                Assert.Contains("Unable to connect to the network", phone.Tap("icon:F4F0"));
                phone.Answer("OK");
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                var likert = phone.Tap("icon:F4F0");
                Assert.StartsWith("== LikertScale ==", likert);
                Assert.Contains("You have not completed the score yet !", phone.Tap("(Submit)"));
                phone.Answer("Continue");

                phone.Tap("[ ]", 0);
                var checkedOne = phone.Tap("[ ]", 0);
                // The second tap on the first unchecked line picks the next option, since the
                // first now shows "[x]". Only one "[x]" remains, so the scale takes a single
                // choice, and it is stored as score 4.
                Assert.Single(checkedOne.Split('\n'), l => l.EndsWith("[x]"));
                Assert.Contains("[x]\nimg:http://assets.example/images/good.png", checkedOne);

                phone.FailApi();
                Assert.Contains("Unable to connect to the network", phone.Tap("(Submit)"));
                phone.Answer("OK");
                var held = phone.WatchMainThread();
                Assert.Contains("Thank you for your invaluable feedback!", phone.Tap("(Submit)"));
                Assert.Empty(held);
                phone.Answer("OK");
                Assert.Contains(phone.State.StarRatings, r => r.username == "amy_chen" && r.showcaseid == 103 && r.score == 4);
                Assert.Contains("You have finished the rubric", phone.Tap("icon:F4F0"));
                phone.Answer("OK");

                phone.Tap("icon:F141");
                Open(phone, "Action Plan");
                phone.Tap("icon:F4F0");
                // Leaving a scale with no choice through icon:F141 warns first, and "Go away"
                // returns to ShowcaseContent.
                Assert.Contains("You have not completed the score yet !", phone.Tap("icon:F141"));
                Assert.StartsWith("== ShowcaseContent ==", phone.Answer("Go away"));
            }
        }
    }
}
