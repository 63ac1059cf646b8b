/*
 * Shows a page listing notifications. Each time it appears, it marks as new any notification whose
 * id is above the last-seen id in NoticeServer.Current, fills in each item's text with
 * DescribeNotice, and saves the first item's id as the new last-seen id. Tapping a row reads
 * "projectid|showcaseid" from the row's ClassId and fetches that project's showcases from the web
 * API. If one matches, it opens ShowcaseContent for it.
 */
using GARLALIO.Models;
using GARLALIO.手機內存;
using GARLALIO.預存models;
using GARLALIO.Views.作品集頁;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GARLALIO.Views.首頁
{
    public partial class notification : ContentPage
    {
        public List<Notification> notice { get; set; }

        public notification(List<Notification> Notice)
        {
            InitializeComponent();
            notice = Notice;
        }

        private async void CloseNotification_Clicked(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            // Disabling the image stops a second tap from starting another pop while the first is
            // still awaited.
            image.IsEnabled = false;

            await Navigation.PopAsync();

            image.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            notice.ForEach(p =>
            {
                // NoticeServer.Current must hold an integer string. For example, with Current "5",
                // notification 7 is marked new and notification 5 is not.
                if (p.id > int.Parse(NoticeServer.Current))
                {
                    p.isnew = true;
                }
                else
                {
                    p.isnew = false;
                }
            });
            // Tuple deconstruction writes all three derived values back onto each item before the
            // list is bound.
            notice.ForEach(p => (p.content, p.contentTitle, p.classid) = DescribeNotice(p.type, p.sender, p.projectid, p.showcaseid));
            listview.ItemsSource = notice;

            if (notice.Count() != 0)
            {
                // The next OnAppearing compares notification ids against this stored id. An empty
                // list leaves the stored id unchanged.
                NoticeServer.Init(notice.FirstOrDefault().id.ToString());
            }
        }

        private async void ViewCell_Tapped(object sender, EventArgs e)
        {
            listview.IsEnabled = false;
            ViewCell viewCell = (ViewCell)sender;
            // ClassId is expected in the form built by DescribeNotice, so "12|34" gives project 12
            // and showcase 34.
            string[] Values = viewCell.ClassId.Split(new char[] { '|' });
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // Because of ConfigureAwait(false), the code after this await may run off the
                    // UI thread, so UI changes below go through BeginInvokeOnMainThread.
                    using (var response = await httpClient.GetAsync($"{webApi.Address}/api/WorkPage?projectID={int.Parse(Values[0])}").ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        var apiResponse = await response.Content.ReadAsStringAsync();
                        var context = JsonConvert.DeserializeObject<IEnumerable<showcase>>(apiResponse);
                        var contextlist = context.ToList();
                        // If two showcases share the id, SingleOrDefault throws and the general
                        // catch shows the network alert.
                        var chosen = contextlist.SingleOrDefault(p => p.showcaseid == int.Parse(Values[1]));
                        if (chosen != null)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PushAsync(new ShowcaseContent(chosen));
                                listview.IsEnabled = true;
                            });

                        }
                    }
                }
            }
            catch (System.Net.Http.HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                return;
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                return;
            }
            catch (System.Exception)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
                return;
            }
            finally
            {
                // This runs on every path, including when no showcase matches, so the list is
                // re-enabled.
                Device.BeginInvokeOnMainThread(() => listview.IsEnabled = true);
            }
        }

        /// <summary>
        /// Type 1 is a new artifact and type 2 a comment on the team's artifact; any other value is
        /// treated as a reply. Each case returns the same "projectid|showcaseid" ClassId.
        /// </summary>
        internal static (string content, string contentTitle, string classid) DescribeNotice(int type, string sender, int projectid, int showcaseid)
        {
            if (type == 1)
            {
                return ("In your course, there is a new artifact uploads by the team," + sender + ".", "New Artifact", projectid.ToString() + "|" + showcaseid.ToString());
            }
            else if (type == 2)
            {
                return ("In your course, " + sender + " replies to your team's artifact.", "New Comment", projectid.ToString() + "|" + showcaseid.ToString());
            }
            else
            {
                return (sender + " replies to your comment.", "New Response", projectid.ToString() + "|" + showcaseid.ToString());
            }
        }
    }
}
