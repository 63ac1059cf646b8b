/*
 * Opens every page and popup of the app directly on top of a logged-in home page. Each is built
 * with the kind of arguments its callers pass. For each one the test checks that the first screen
 * line names the page type and that the screen holds a piece of text bound from the seeded server
 * data. Constructor arguments come from the server's own JSON answers, deserialized into the app's
 * model types. After each page one "back" must pop it, so the home page is on top at the end.
 */
using GARLALIO.Models;
using GARLALIO.Views;
using GARLALIO.Views.作品集頁;
using GARLALIO.Views.個人排名;
using GARLALIO.Views.首頁;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace GARLALIO.Tests
{
    public class PagesTests
    {
        [Fact]
        public void EveryPageAndPopup_OpensWithItsCallersArguments_AndShowsItsBoundText()
        {
            using (var phone = Phone.LoggedIn())
            {
                // Course 17's showcases, the member's notices and the last comment of showcase 101
                // come from the server. That comment's text is expected on both comment pages.
                var works = JsonConvert.DeserializeObject<List<showcase>>(phone.Api("/api/WorkPage?projectID=17"));
                var notices = JsonConvert.DeserializeObject<List<GARLALIO.預存models.Notification>>(phone.Api("/api/Notice?username=amy_chen"));
                var comment = JsonConvert.DeserializeObject<List<Comments>>(phone.Api("/api/Comment?ShowcaseID=101")).Last();
                // Single throws if showcase 101 is missing or repeated, so a seed change fails
                // here rather than later in the list.
                var poster = works.Single(w => w.showcaseid == 101);
                var team13 = works.Where(w => w.teamID == 13).ToList();

                // Each entry pairs a page factory with text its screen must contain. The factories
                // are lambdas so the pages are built later, inside OnMain, not on the test thread.
                var pages = new (Func<Page> open, string text)[]
                {
                    (() => new GARLALIO.Views.登入頁.LoginPage(), "<USERNAME: >"),
                    (() => new HomePage(), "Amy Chen"),
                    (() => new notification(notices), "【New Comment】"),
                    (() => new Energycoursedetail(), "(Learning Tools)"),
                    (() => new Environmentcoursedetail(), "Environment Healing"),
                    (() => new Savorcoursedetail(), "Savor the Hometown Taste Worldwide"),
                    (() => new Takecoursedetail(), "Take action to save insects around us"),
                    (() => new EnergycourseTask(), "Energy Detective Agency"),
                    (() => new EnvironmentcourseTask(), "Climate Change and the Damaging Effects"),
                    (() => new SavorcourseTask(), "Meeting Foreign Faces in Our Community"),
                    (() => new TakecourseTask(), "Biomimicry Community Fair"),
                    (() => new TopicCanvas(), "Wind Energy"),
                    (() => new ContentPage { Content = new HomeContent() }, "Environment Healing"),
                    (() => new GARLALIO.Views.隊伍排名頁.RankPage(), "1 | Green Guardians"),
                    (() => new GARLALIO.Views.隊伍排名頁.ChooseCourse(), "Environment Healing"),
                    (() => new GARLALIO.Views.個人排名頁.IndividualRankingPage(), "| Amy Chen |"),
                    (() => new GARLALIO.Views.搜尋頁.SearchMemberPopupPage("dan_smith"), "dan.smith@example.edu"),
                    (() => new IndividualRankingDetail("Amy Chen", "Green Guardians", "Taiwan", "Jianguo High School"), "Green Guardians"),
                    (() => new ShowcasePage(), "| Clean River Poster |"),
                    (() => new ShowcaseContent(poster), "Clean River Poster"),
                    (() => new FirstComment(comment, poster), comment.commentContent),
                    (() => new SecondComment(comment, poster), comment.commentContent),
                    (() => new EachTeamVideo(team13, 13, 17), "Green Guardians"),
                    (() => new Teamshowcase(team13, 13, 17), "Interview with a Fisherman"),
                    (() => new Showcasedetail(), "Lin Xiao"),
                    (() => new VideoPlay(new Uri("http://files.example/HW/hw17_13_2.mp4"), "Interview"), "video: http://files.example/HW/hw17_13_2.mp4"),
                    (() => new Rubric(17, "week1", 101), "Problem"),
                    (() => new LikertScale(103), "Excellent"),
                    (() => new GARLALIO.Views.搜尋頁.Search(), "No Records"),
                    (() => new GARLALIO.Views.設定頁.Setting(), "Profile Picture"),
                    (() => new GARLALIO.Views.設定頁.ProfilePicture(), "/APP_Photo/24.png"),
                    (() => new GARLALIO.Views.郵件聯絡頁.Contact(), "Contact Us"),
                    (() => new GARLALIO.Popup.WebPopup(), "icon:F156 Red"),
                };
                foreach (var (open, text) in pages)
                {
                    // Building and pushing run inside OnMain, the harness's main-thread call, and
                    // the page type name comes back out as the title.
                    var title = phone.OnMain(() =>
                    {
                        var page = open();
                        // Popups derive from PopupPage and go on PopupNavigation's stack; every
                        // other page is pushed onto the Shell's navigation stack.
                        if (page is PopupPage popup)
                            PopupNavigation.Instance.PushAsync(popup, true);
                        else
                            Shell.Current.Navigation.PushAsync(page);
                        return page.GetType().Name;
                    });
                    var screen = phone.Text;
                    // The header line reads like "== HomePage ==" or "== popup
                    // SearchMemberPopupPage ==", so matching the type name followed by " =="
                    // covers pages and popups alike.
                    Assert.Contains(title + " ==", screen.Split('\n')[0]);
                    // The failure message carries the whole screen, so a missing text shows what
                    // the page did render.
                    Assert.True(screen.Contains(text), $"{title} lacks \"{text}\":\n{screen}");
                    phone.Do("back");
                }
                // If a page had needed more than one "back", this would fail.
                Assert.StartsWith("== HomePage ==", phone.Text);
            }
        }
    }
}
