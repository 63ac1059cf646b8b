/*
 * Shows a course's student showcase gallery: a picker of four course tiles, and a list of showcase
 * entries for the chosen course, sorted by newest or most viewed, or filtered by week.
 * CourseChange downloads every entry for CourseId and keeps two lists. ShowCases keeps each
 * entry's original file address, while ShowCasesJPG holds separate objects rewritten to thumbnail
 * addresses for display. The view builders New, hot and week recolour the tab buttons and sort or
 * filter ShowCasesJPG into CurrentCase. CurrentOption records the active view so a course change
 * can rebuild the same one: 13 is newest, 14 is most viewed, and 1 to 12 are week numbers.
 */
using GARLALIO.Models;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Stormlion.PhotoBrowser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FFImageLoading.Forms.CachedImage;

namespace GARLALIO.Views.作品集頁
{
    public partial class ShowcasePage : ContentPage
    {
        /// <summary>
        /// Active list view: 13 sorts by upload time, 14 by view count, and any value below 13 is a
        /// week number passed to week.
        /// </summary>
        public int CurrentOption = 13;
        /// <summary>
        /// Selected course ID, sent as projectID on both web requests. The default 17 matches the
        /// first picker tile.
        /// </summary>
        public int CourseId = 17;
        /// <summary>
        /// Course tiles for the picker. A tile's ID is a course ID, and the selected course's tile
        /// has IsGridVisible set to false.
        /// </summary>
        public List<CoursePicture> PictureOptions;
        public List<showcase> CurrentCase { get; set; }
        public List<showcase> HotCase { get; set; }
        public List<showcase> WeekCase { get; set; }
        public List<showcase> NewCase { get; set; }
        /// <summary>
        /// Downloads the entries for CourseId and then rebuilds the view named by CurrentOption. As
        /// an async void method, its callers continue before the download finishes. Every failure,
        /// whether HTTP, timeout or parsing, ends in the same network alert, and the list is left
        /// unchanged.
        /// </summary>
        public async void CourseChange()
        {
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var response = await httpClient.GetAsync(string.Format("{0}/api/WorkPage?projectID={1}", webApi.Address, CourseId));

                    // A non-success status throws HttpRequestException here, so the first catch
                    // shows the alert.
                    response.EnsureSuccessStatusCode();
                    var json = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<IEnumerable<showcase>>(json);
                    ShowCases = data.ToList();
                    // This assigns the same list reference, so the thumbnail rewrite on the next
                    // line changes the objects that ShowCases holds at this point.
                    ShowCasesJPG = ShowCases;
                    ShowCasesJPG.ForEach(p => p.fileAddr = GetThumbnailAddress(p.fileAddr));
                    // Parsing the JSON a second time gives ShowCases fresh objects with the
                    // original file addresses. The rewritten objects stay only in ShowCasesJPG, so
                    // later detail and team pages receive the full files and not thumbnails.
                    ShowCases = JsonConvert.DeserializeObject<IEnumerable<showcase>>(json).ToList();

                    // New, hot and week set button colours and popup visibility, so each call is
                    // posted to the main thread. A CurrentOption of 14 or above that is not
                    // exactly 14 matches no branch, and CurrentCase keeps its previous list.
                    if (CurrentOption == 13)
                    {
                        Device.BeginInvokeOnMainThread(() => CurrentCase = New());
                    }
                    else if (CurrentOption == 14)
                    {
                        Device.BeginInvokeOnMainThread(() => CurrentCase = hot());
                    }
                    else if (CurrentOption < 13)
                    {
                        Device.BeginInvokeOnMainThread(() => CurrentCase = week(CurrentOption));
                    }

                    // This update is posted after the view selection above, so it binds the
                    // CurrentCase that the selection produces.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        showcaselist.ItemsSource = CurrentCase;
                        // An empty result hides the list and shows the no-data view. A non-empty
                        // one scrolls back to the first entry.
                        if (CurrentCase.Count() != 0)
                        {
                            showcaselist.ScrollTo(CurrentCase[0], ScrollToPosition.Start, false);
                            nodata.IsVisible = false;
                            showcaselist.IsVisible = true;
                        }
                        else
                        {
                            nodata.IsVisible = true;
                            showcaselist.IsVisible = false;
                        }
                    });
                }
            }
            catch (System.Net.Http.HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
        }
        public string stackid { get; set; }
        public List<showcase> ShowCases { get; set; }
        public List<showcase> ShowCasesJPG { get; set; }
        /// <summary>
        /// Backing list for the option popup. The week button and the team button each replace it,
        /// so it holds whichever menu was built last.
        /// </summary>
        public List<Models.option> Options = new List<Models.option>();
        public ShowcasePage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Starts every appearance with the week/team popup closed.
            option.IsVisible = false;

            // OnDisappearing clears this source, so the tile list is rebuilt each time the page
            // appears.
            if (collection.ItemsSource == null)
            {
                PictureOptions = new List<CoursePicture>
                {
                    new CoursePicture{ Source="http://content.example/sdgs/images/2019_EH_small.jpg",Text="Environment Healing" , ID=17},
                    new CoursePicture{ Source="http://content.example/sdgs/images/2019_EHA_small.jpg",Text="R.E.A.C.T. : Energy Hero's Adventure-Change for the future", ID=18},
                    new CoursePicture{ Source="http://content.example/sdgs/images/2019_HTW_small.png",Text="Savor the Hometown Taste Worldwide,Favor the International Immigrants", ID=19},
                    new CoursePicture{ Source="http://content.example/sdgs/images/2019_TSI_small.jpg",Text="Take action to save insects around us", ID=20},
                };
                
                collection.ItemsSource = PictureOptions;
                // The selected course's tile is found by position: (CourseId - 1) % 4 maps 17→0,
                // 18→1, 19→2 and 20→3, which works only while the tiles stay in ID order 17 to 20.
                PictureOptions[(CourseId-1)%4].IsGridVisible = false;
                
            }
            // The showcase list is never cleared on disappearing, so the download runs only on the
            // first appearance, or after an earlier failed load left the source null.
            if (showcaselist.ItemsSource == null)
            {
                if (NetWorkService.HasNetwork)
                {
                    CourseChange();
                }
                else
                {
                    DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            collection.ItemsSource = null;
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }

        /// <summary>
        /// Switches the selected course. The course ID comes from the ClassId of the Grid that
        /// contains the tapped button.
        /// </summary>
        private void UnlockCourse_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                option.IsVisible = false;

                var stack = (Grid)((Button)sender).Parent;
                int id = int.Parse(stack.ClassId);
                // Makes every tile visible again, then hides only the tapped course's tile, so the
                // hidden tile always marks the current course.
                PictureOptions.ForEach(p => p.IsGridVisible = true);
                PictureOptions.SingleOrDefault(p => p.ID == id).IsGridVisible = false;
                CourseId = id;

                // Highlights the New tab, but CurrentOption is left as it is. CourseChange
                // therefore rebuilds the previously active view, and the view builder it calls
                // recolours the tabs to match.
                newbutton.TextColor = Color.FromHex("#ff5700");
                hotbutton.TextColor = Color.FromHex("#707070");
                weekbutton.TextColor = Color.FromHex("#707070");
                teambutton.TextColor = Color.FromHex("#707070");

                CourseChange();
                // Centres the picker on the new course's tile, using the same (CourseId - 1) % 4
                // position mapping as OnAppearing.
                collection.ScrollTo(PictureOptions[(CourseId-1)%4], position: ScrollToPosition.Center, animate: true);
            }
            else
            {
                DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        protected override void OnPropertyChanged(string propertyName = null)  //螢幕變更
        {
            base.OnPropertyChanged(propertyName);
            // When the page width changes, NoUseStack is resized to 30% of it; a 400-unit-wide
            // page gives it 120.
            if (propertyName == "Width")
            {
                NoUseStack.WidthRequest = Width * 0.3;
            }
        }

        private async void Button_Clicked_week(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                // The week options use IDs 1 to 12. All of them are below 13, the limit under
                // which Button_Clicked_option treats a choice as a week and not a team.
                Options = new List<Models.option>
                {
                new Models.option{optionID=1,optionName="Week1"},
                new Models.option{optionID=2,optionName="Week2"},
                new Models.option{optionID=3,optionName="Week3"},
                new Models.option{optionID=4,optionName="Week4"},
                new Models.option{optionID=5,optionName="Week5"},
                new Models.option{optionID=6,optionName="Week6"},
                new Models.option{optionID=7,optionName="Week7"},
                new Models.option{optionID=8,optionName="Week8"},
                new Models.option{optionID=9,optionName="Week9"},
                new Models.option{optionID=10,optionName="Week10"},
                new Models.option{optionID=11,optionName="Week11"},
                new Models.option{optionID=12,optionName="Week12"}
                };
                OptionListView.ItemsSource = Options;
                // Tapping the week button toggles the popup, so a second tap closes it.
                if (option.IsVisible)
                {
                    option.IsVisible = false;
                }
                else
                {
                    option.IsVisible = true;
                }
            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        private async void Button_Clicked_team(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                try
                {
                    using (var httpClient = new System.Net.Http.HttpClient())
                    {
                        // ConfigureAwait(false) lets the following code run off the UI thread,
                        // which is why every control update below is posted to the main thread.
                        var response = await httpClient.GetAsync(string.Format("{0}/api/TeamName?projectID={1}", webApi.Address, CourseId)).ConfigureAwait(false);
                        response.EnsureSuccessStatusCode();
                        var TeamName = await response.Content.ReadAsStringAsync();
                        IEnumerable<GARLALIO.Models.TeamName> Teams = JsonConvert.DeserializeObject<IEnumerable<GARLALIO.Models.TeamName>>(TeamName);
                        Options = new List<Models.option>();
                        foreach (var team in Teams)
                        {
                            // Team IDs become option IDs. Button_Clicked_option treats any choice
                            // of 13 or more as a team ID.
                            Options.Add(new Models.option { optionID = team.teamID, optionName = team.teamName });
                        };
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OptionListView.ItemsSource = Options;
                        });
                    }
                }
                catch (System.Net.Http.HttpRequestException)
                {
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                }
                // The popup is toggled after the try block, so it opens or closes even when the
                // team fetch failed.
                if (option.IsVisible)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        option.IsVisible = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        option.IsVisible = true;
                    });
                }
            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        /// <summary>
        /// Sorts the thumbnail entries by viewCount, highest first. If no data has loaded yet,
        /// HotCase keeps its previous value, which can be null, and that value becomes CurrentCase.
        /// </summary>
        public List<showcase> hot()
        {
            hotbutton.TextColor = Color.FromHex("#ff5700");
            weekbutton.TextColor = Color.FromHex("#707070");
            newbutton.TextColor = Color.FromHex("#707070");
            teambutton.TextColor = Color.FromHex("#707070");
            if (ShowCasesJPG != null)
            {
                HotCase = (ShowCasesJPG.OrderByDescending(p => p.viewCount)).ToList();
            }
            option.IsVisible = false;
            CurrentCase = HotCase;
            return CurrentCase;
        }
        private void Button_Clicked_hot(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                showcaselist.ItemsSource = hot();
                // Recording 14 makes a later course change rebuild the most-viewed view.
                CurrentOption = 14;
                // A null HotCase means nothing has loaded yet. It is treated like an empty result
                // and shows the no-data view.
                if (HotCase != null)
                {
                    if (HotCase.Count() != 0)
                    {
                        showcaselist.ScrollTo(HotCase[0], ScrollToPosition.Start, false);
                        nodata.IsVisible = false;
                        showcaselist.IsVisible = true;
                    }
                    else
                    {
                        nodata.IsVisible = true;
                        showcaselist.IsVisible = false;
                    }
                }
                else
                {
                    nodata.IsVisible = true;
                    showcaselist.IsVisible = false;
                }
            }
            else
            {
                DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        /// <summary>
        /// Sorts the thumbnail entries by homeworkUploadTime, newest first. With no data loaded
        /// yet, NewCase keeps its previous value, which can be null.
        /// </summary>
        public List<showcase> New()
        {
            newbutton.TextColor = Color.FromHex("#ff5700");
            hotbutton.TextColor = Color.FromHex("#707070");
            weekbutton.TextColor = Color.FromHex("#707070");
            teambutton.TextColor = Color.FromHex("#707070");

            if (ShowCasesJPG != null)
            {
                NewCase = (ShowCasesJPG.OrderByDescending(p => p.homeworkUploadTime)).ToList();
            }
            option.IsVisible = false;
            CurrentCase = NewCase;
            return CurrentCase;
        }
        private void Button_Clicked_new(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                showcaselist.ItemsSource = New();
                CurrentOption = 13;
                if (NewCase != null)
                {
                    if (NewCase.Count() != 0)
                    {
                        showcaselist.ScrollTo(NewCase[0], ScrollToPosition.Start, false);
                        nodata.IsVisible = false;
                        showcaselist.IsVisible = true;
                    }
                    else
                    {
                        nodata.IsVisible = true;
                        showcaselist.IsVisible = false;
                    }
                }
                else
                {
                    nodata.IsVisible = true;
                    showcaselist.IsVisible = false;
                }
            }
            else
            {
                DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        private void Button_Clicked_background(object sender, EventArgs e)
        {
            option.IsVisible = false;
        }
        /// <summary>
        /// Keeps only the entries whose weekID equals choose. Unlike New and hot, this method
        /// leaves the popup alone, so its callers close it themselves.
        /// </summary>
        public List<showcase> week(int choose)
        {
            weekbutton.TextColor = Color.FromHex("#ff5700");
            hotbutton.TextColor = Color.FromHex("#707070");
            newbutton.TextColor = Color.FromHex("#707070");
            teambutton.TextColor = Color.FromHex("#707070");

            if (ShowCasesJPG != null)
            {
                WeekCase = ShowCasesJPG.Where(p => p.weekID == choose).ToList();
            }
            CurrentCase = WeekCase;
            return CurrentCase;
        }
        private async void Button_Clicked_option(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                var button = (Button)sender;
                // The tapped option's ClassId decides the action: below 13 it is a week number
                // filtered in place, and 13 or above it is a team ID that opens that team's page.
                int choose = int.Parse(button.ClassId);
                if (choose < 13)
                {
                    CurrentOption = choose;
                    showcaselist.ItemsSource = week(choose);
                    option.IsVisible = false;
                    if (WeekCase != null)
                    {
                        if (WeekCase.Count() != 0)
                        {
                            showcaselist.ScrollTo(WeekCase[0], ScrollToPosition.Start, false);
                            nodata.IsVisible = false;
                            showcaselist.IsVisible = true;
                        }
                        else
                        {
                            nodata.IsVisible = true;
                            showcaselist.IsVisible = false;
                        }
                    }
                    else
                    {
                        nodata.IsVisible = true;
                        showcaselist.IsVisible = false;
                    }

                }
                else
                {
                    List<showcase> showCases = new List<showcase>();
                    if (ShowCases != null)
                    {
                        // Filters ShowCases and not ShowCasesJPG, so the team page receives
                        // entries with their original file addresses.
                        showCases = ShowCases.Where(p => p.teamID == choose).ToList();
                    }
                    await Navigation.PushAsync(new EachTeamVideo(showCases, choose, CourseId));
                }
            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        private async void ViewCell_Tapped(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                // Disabling the list while the detail page is pushed blocks a second tap from
                // opening it twice. The list is enabled again once the push completes.
                showcaselist.IsEnabled = false;
                int showcaseid = Convert.ToInt32(((ViewCell)sender).ClassId);
                // The lookup uses ShowCases, so the detail page gets the full file address and not
                // the thumbnail.
                var Filter = ShowCases.Where(p => p.showcaseid == showcaseid).ToList();
                showcase Case = Filter[0];
                if (Case != null)
                {
                    await Navigation.PushAsync(new ShowcaseContent(Case));
                    showcaselist.IsEnabled = true;
                }
            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
        }
        /// <summary>
        /// Maps an uploaded file name to the image shown in the list, under a fixed base address.
        /// After the extension is removed, image files in the eight listed spellings get
        /// "_small.jpg" appended, and every other file gets ".jpg". For example, "a/b.PNG" becomes
        /// "a/b_small.jpg" and "clip.mp4" becomes "clip.jpg". A name with no dot is its own last
        /// split segment, so it takes the ".jpg" branch, and ChangeExtension leaves it unchanged.
        /// </summary>
        internal static string GetThumbnailAddress(string file)
        {
            string fileAd;
            if (file.Split('.').LastOrDefault() == "png" || file.Split('.').LastOrDefault() == "jpg" || file.Split('.').LastOrDefault() == "gif" || file.Split('.').LastOrDefault() == "jpeg" || file.Split('.').LastOrDefault() == "JPG" || file.Split('.').LastOrDefault() == "PNG" || file.Split('.').LastOrDefault() == "GIF" || file.Split('.').LastOrDefault() == "JPEG")
            {
                fileAd = "http://content.example/SDGs/HW/" + System.IO.Path.ChangeExtension(file, null) + "_small.jpg";
            }
            else
            {
                fileAd = "http://content.example/SDGs/HW/" + System.IO.Path.ChangeExtension(file, null) + ".jpg";
            }
            return fileAd;
        }
    }
}
