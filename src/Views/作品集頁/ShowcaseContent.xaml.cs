/*
 * Shows one showcase entry: a preview image, the school name, a comment count, and a list of
 * comments, with actions to open the file, score it, and post a comment. The constructor builds
 * the file and preview addresses from the passed showcase. OnAppearing loads comments and showcase
 * details from the web API each time the page appears. The click handlers use the same web API
 * base address and the user name captured when the page is created, then navigate to other pages
 * or update the comment list. Network calls continue off the UI thread, so every UI update is
 * posted back with BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using GARLALIO.Models;
using GARLALIO.預存models;
using GARLALIO.Views.登入頁;
using FFImageLoading;
using Newtonsoft.Json;
using Stormlion.PhotoBrowser;
using Xamarin.Forms;

namespace GARLALIO.Views.作品集頁
{
    public partial class ShowcaseContent : ContentPage
    {
        public showcase Showcase { get; set; }
        public showcase ShowcaseJPG { get; set; }
        /// <summary>
        /// Shared by OnAppearing and ReplyComment_Click; stays null until a comment fetch succeeds.
        /// </summary>
        public List<Comments> comment;
        public string Addr { get; set; }
        /// <summary>
        /// Field initializers run once per page instance, so these hold the account and full name
        /// current at construction; later changes are not seen.
        /// </summary>
        public string username = AccountService.Current;
        public string fullname = FullnameService.Fullname;
        public ShowcaseContent(showcase showcasedata)
        {
            InitializeComponent();
            Showcase = showcasedata;
            // Full address of the showcase file, reused by play_click to choose how to open it.
            Addr = "http://files.example/HW/" + showcasedata.fileAddr;
            ShowcaseJPG = Showcase;
            // The extension test is case-sensitive and accepts only all-lowercase or all-uppercase
            // forms, so "photo.Jpg" takes the else branch; with no dot, LastOrDefault returns the
            // whole name, which matches nothing.
            if (ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "png" || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "jpg"
                || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "gif" || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "jpeg"
                || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "JPG" || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "PNG"
                || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "GIF" || ShowcaseJPG.fileAddr.Split('.').LastOrDefault() == "JPEG")
            {
                // Images get a small preview: "a/photo.png" becomes "a/photo" via
                // ChangeExtension(null), then "a/photo_small.jpg".
                VideoPicture.Source = "http://files.example/HW/" + System.IO.Path.ChangeExtension(ShowcaseJPG.fileAddr, null) + "_small.jpg";
            }
            else
            {
                // Other files, such as "a/clip.mp4", are expected to have a same-named
                // "a/clip.jpg" thumbnail.
                VideoPicture.Source = "http://files.example/HW/" + System.IO.Path.ChangeExtension(ShowcaseJPG.fileAddr, null) + ".jpg";
            }
            // XAML bindings read their values from the showcase passed in.
            BindingContext = ShowcaseJPG;
        }
        protected async override void OnAppearing()
        {
            List<showcaseData> ShowcaseData = new List<showcaseData>();
            base.OnAppearing();
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Comments are fetched first; if the later showcase request fails, the
                    // comments already parsed are still bound below.
                    HttpResponseMessage response_comment = await httpClient.GetAsync(string.Format("{0}/api/Comment?ShowcaseID={1}", webApi.Address, Showcase.showcaseid)).ConfigureAwait(false);
                    response_comment.EnsureSuccessStatusCode();
                    string result_comments = await response_comment.Content.ReadAsStringAsync();
                    comment = JsonConvert.DeserializeObject<IEnumerable<Comments>>(result_comments).ToList();
                    // The school name comes from the first element of the returned list.
                    HttpResponseMessage response = await httpClient.GetAsync(string.Format("{0}/api/ShowCase?username={1}&ShowcaseID={2}", webApi.Address, username, Showcase.showcaseid)).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    ShowcaseData = JsonConvert.DeserializeObject<IEnumerable<showcaseData>>(result).ToList();
                    Device.BeginInvokeOnMainThread(() => {
                        SchoolLabel.Text = ShowcaseData[0].schoolName;
                        // The count shown comes from the showcase passed to the constructor, not
                        // from the length of the fetched comment list.
                        CommentCount.Text = ShowcaseJPG.showcaseCommentCount + " Comments";
                    });
                }
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
            }
            // Runs even after a failure, binding the list to null on a first appearance or to the
            // comments from an earlier successful load.
            Device.BeginInvokeOnMainThread(() =>
            {
                CommentsList.ItemsSource = comment;
            });
        }
        async void play_click(object sender, EventArgs e)
        {
            Uri videoUri = new Uri(Addr);
            // The base address itself contains dots, so a file name without an extension yields a
            // segment of the base path, which matches no case and falls through to the external
            // open.
            string[] compare = Addr.Split('.');
            if (compare.LastOrDefault() == "jpg" || compare.LastOrDefault() == "png" || compare.LastOrDefault() == "gif" || compare.LastOrDefault() == "jpeg"
                || compare.LastOrDefault() == "JPG" || compare.LastOrDefault() == "PNG" || compare.LastOrDefault() == "GIF" || compare.LastOrDefault() == "JPEG")
            {
                PhotoBrowser photoBrowser = new PhotoBrowser
                {
                    Photos = new List<Photo> {
                                new Photo {
                                    URL = Addr
                                 }
                            },
                    ActionButtonPressed = (index =>
                    {
                        // Any action button press closes the browser.
                        PhotoBrowser.Close();
                    }),
                    EnableGrid = true,
                };
                photoBrowser.Show();
            }
            else if(compare.LastOrDefault() == "mp4")
            {
                // Only lowercase "mp4" goes to the in-app player; "MP4" falls to the external
                // open.
                await Navigation.PushAsync(new VideoPlay(videoUri, Showcase.hwTitle));
            }
            else
            {
                // Every other type is handed to the operating system to open by URI.
                Device.OpenUri(videoUri);
            }
        }

        async void CloseVideo_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Width")
            {
                // Keeps the counts area at half the page width, e.g. 400 wide gives 200.
                this.CountFlex.WidthRequest = this.Width * 0.5;
            }
            if (propertyName == "Height")
            {
                // The image area takes 60% of the page height, e.g. 800 tall gives 480.
                this.ImageGrid.HeightRequest = this.Height * 0.6;
            }
        }
        async void ScorePage_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                // The handler must be attached to an Image; it is disabled so repeated taps do not
                // start parallel requests, and every path re-enables it.
                var image = (Image)sender;
                image.IsEnabled = false;
            });
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                // The early return skips the re-enable at the end, so it is done here.
                Device.BeginInvokeOnMainThread(() => ((Image)sender).IsEnabled = true);
                return;
            }
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Builds the week key sent to the API: homeworkID 1 with weekID 3 gives
                    // "week3"; homeworkID 2 gives "week3-2".
                    string week()
                    {
                        if(Showcase.homeworkID == 1)
                        {
                            return "week" + Showcase.weekID;
                        }
                        else
                        {
                            return "week" + Showcase.weekID + "-" + Showcase.homeworkID;
                        }
                    }
                    HttpResponseMessage responsecheck = await httpClient.GetAsync(string.Format("{0}/api/HasRubric?rubricProjectID={1}&rubricWeek={2}", webApi.Address, Showcase.projectID, week())).ConfigureAwait(false);
                    responsecheck.EnsureSuccessStatusCode();
                    string resultcheck = await responsecheck.Content.ReadAsStringAsync();
                    bool hasRubric = JsonConvert.DeserializeObject<bool>(resultcheck);
                    // With a rubric, the user scores through the Rubric page; without one, the
                    // server decides whether the LikertScale page may be opened.
                    if (hasRubric == true)
                    {
                        HttpResponseMessage response = await httpClient.GetAsync(string.Format("{0}/api/RubricCheck?rubricShowcaseId={1}&username={2}", webApi.Address, Showcase.showcaseid, username)).ConfigureAwait(false);
                        response.EnsureSuccessStatusCode();
                        string result = await response.Content.ReadAsStringAsync();
                        string rubricCheck = JsonConvert.DeserializeObject<string>(result);
                        // Only the exact reply "NoData" opens the rubric; any other string is
                        // treated as already completed.
                        if (rubricCheck == "NoData")
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PushAsync(new Rubric(Showcase.projectID, week(), Showcase.showcaseid));
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("", "You have finished the rubric", "OK");
                            });
                        }
                    }
                    else
                    {
                        HttpResponseMessage responseLikert = await httpClient.GetAsync(string.Format("{0}/api/FiveStarCheck?username={1}&ShowcaseID={2}", webApi.Address, username, Showcase.showcaseid)).ConfigureAwait(false);
                        responseLikert.EnsureSuccessStatusCode();
                        string resultLikert = await responseLikert.Content.ReadAsStringAsync();
                        bool jsonLikert = JsonConvert.DeserializeObject<bool>(resultLikert);
                        // A true reply opens the Likert page; false shows the same completed
                        // message as the rubric path.
                        if(jsonLikert == true)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PushAsync(new LikertScale(Showcase.showcaseid));
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("", "You have finished the rubric", "OK");
                            });
                        }
                    }

                }
            }
            catch (HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            // Runs after both success and handled failure, so the image is always re-enabled once
            // the checks finish.
            Device.BeginInvokeOnMainThread(() =>
            {
                var image = (Image)sender;
                image.IsEnabled = true;
            });
        }

        async void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Blocks further taps while the comment page is being pushed.
            CommentsList.IsEnabled = false;
            var comment = args.SelectedItem as Comments;
            // Also catches the event raised again when the selection is cleared below.
            if (comment == null)
                return;
            // Clearing the selection lets the same comment be tapped again after returning.
            CommentsList.SelectedItem = null;
            await Navigation.PushAsync(new FirstComment(comment, Showcase));
            CommentsList.IsEnabled = true;
        }

        async void ReplyComment_Click(object sender, EventArgs e)
        {
            // Removes focus from the input before the request starts.
            input.Unfocus();
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string commentText = input.Text;
                    // The text is captured and the box cleared before sending, so the box is empty
                    // even if the request fails; a null text is sent as an empty string.
                    input.Text = null;
                    HttpResponseMessage responseComment = await httpClient.GetAsync(string.Format("{0}/api/ReplyComment?username={1}&commentShowcaseID={2}&commentType=1&commentContent={3}&commentReplyID=0&commentBelowID=0", webApi.Address, username, Showcase.showcaseid, Uri.EscapeDataString(commentText ?? ""))).ConfigureAwait(false);
                    responseComment.EnsureSuccessStatusCode();
                    string resultcomment = await responseComment.Content.ReadAsStringAsync();
                    // Only the exact reply "success" triggers the reload and notification.
                    string jsoncomment = JsonConvert.DeserializeObject<string>(resultcomment);
                    if (jsoncomment == "success")
                    {
                        HttpResponseMessage response = await httpClient.GetAsync(string.Format("{0}/api/Comment?ShowcaseID={1}", webApi.Address, Showcase.showcaseid)).ConfigureAwait(false);
                        response.EnsureSuccessStatusCode();
                        string result = await response.Content.ReadAsStringAsync();
                        // The list is reloaded from the server, not appended locally, so it shows
                        // the server's order and any comments added by others.
                        comment = JsonConvert.DeserializeObject<IEnumerable<Comments>>(result).ToList();
                        // Notifies the showcase's team, sending the commenter's full name,
                        // escaped, as the sender.
                        HttpResponseMessage responseNotice = await httpClient.GetAsync(string.Format("{0}/api/Notice_insert?type=2&sender={1}&receiver={2}&showcaseid={3}&projectid={4}", webApi.Address, Uri.EscapeDataString(fullname ?? ""), Showcase.teamID, Showcase.showcaseid, Showcase.projectID)).ConfigureAwait(false);
                        responseNotice.EnsureSuccessStatusCode();
                    }
                    // Also runs when the reply was not "success", rebinding the list unchanged.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CommentsList.ItemsSource = comment;
                        // Scrolls to the first item, guarded so an empty or null list does not
                        // throw.
                        if (comment != null && comment.Count > 0)
                            CommentsList.ScrollTo(comment[0], ScrollToPosition.Start, true);
                    });
                }
            }
            catch (HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception)
            {
                // As in ScorePage_Clicked, all failures show the same network message; the typed
                // text is not restored.
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
        }
    }
}
