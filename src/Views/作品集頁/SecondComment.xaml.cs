/*
 * Shows the replies under one showcase comment and lets the user post a reply to it. The page is
 * built from the parent Comments item and its showcase. OnAppearing fetches the reply list from
 * the web API and binds it to CommentsList. ReplyComment_Click sends the typed text; on a
 * "success" answer it reloads the same list and posts a notice to the parent comment's author.
 * Awaits use ConfigureAwait(false), so every list update is dispatched back with
 * Device.BeginInvokeOnMainThread.
 */
using GARLALIO.Models;
using GARLALIO.Views.登入頁;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.作品集頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondComment : ContentPage
    {
        public List<Comments> ReplyComments { get; set; }
        public Comments Commentdata { get; set; }
        public showcase Showcases { get; set; }
        /// <summary>
        /// Both values are read once, when the page is constructed, so a later change in either
        /// service is not seen by this page.
        /// </summary>
        public String fullname = FullnameService.Fullname;
        public String username = AccountService.Current;
        public SecondComment(Comments commentdata, showcase showcase)
        {
            InitializeComponent();
            this.Commentdata = commentdata;
            this.Showcases = showcase;
            // The parent comment is the binding context, so page bindings resolve against its
            // properties.
            this.BindingContext = commentdata;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Replies are selected by the parent's commentShowcaseID and orderID. After
                    // ConfigureAwait(false) the rest of the method may run off the UI thread.
                    HttpResponseMessage response = await client.GetAsync($"{webApi.Address}/api/MoreComment?ShowcaseID=" + Commentdata.commentShowcaseID + "&orderID=" + Commentdata.orderID).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                    var jsonString = await response.Content.ReadAsStringAsync();
                    ReplyComments = JsonConvert.DeserializeObject<IEnumerable<Comments>>(jsonString).ToList();
                    // ItemsSource must be set on the UI thread. Any failure before this point is
                    // swallowed by the empty catches below, so the list keeps its previous source.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CommentsList.ItemsSource = ReplyComments;
                    });
                }
            }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (Exception) { }
        }
        async void CloseComment_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        async void ReplyComment_Click(object sender, EventArgs e)
        {
            input.Unfocus();
            // The offline check runs before the entry is cleared, so the typed text survives a
            // missing network.
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    String text = input.Text;
                    // The entry is cleared before the request is sent, so text that fails to send
                    // is lost rather than left for a retry.
                    input.Text = null;
                    // The reply has commentType 3 and takes the parent's orderID as commentReplyID
                    // and its commentReplyID as commentBelowID. Null text is sent as an empty
                    // string.
                    HttpResponseMessage response = await client.GetAsync($"{webApi.Address}/api/ReplyComment?username=" + username + "&commentShowcaseID=" + Commentdata.commentShowcaseID + "&commentType=" + 3 + "&commentContent=" + Uri.EscapeDataString(text ?? "") + "&commentReplyID=" + Commentdata.orderID + "&commentBelowID=" + Commentdata.commentReplyID).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                    var resultJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<String>(resultJson);
                    // Any answer other than "success" skips the reload and the notice. The list is
                    // then reassigned to the replies it already held.
                    if (result == "success")
                    {
                        HttpResponseMessage response2 = await client.GetAsync($"{webApi.Address}/api/MoreComment?ShowcaseID=" + Commentdata.commentShowcaseID + "&orderID=" + Commentdata.orderID).ConfigureAwait(false);
                        response2.EnsureSuccessStatusCode();
                        var jsonString = await response2.Content.ReadAsStringAsync();
                        ReplyComments = JsonConvert.DeserializeObject<IEnumerable<Comments>>(jsonString).ToList();
                        // The notice has type 3 and names the current user's full name as sender
                        // and the parent comment's username as receiver, tied to the showcase and
                        // its project.
                        HttpResponseMessage response3 = await client.GetAsync($"{webApi.Address}/api/Notice_insert?type=3&sender=" + Uri.EscapeDataString(fullname ?? "") + "&receiver=" +
                        Uri.EscapeDataString(Commentdata.username ?? "") + "&showcaseid=" + Showcases.showcaseid + "&projectid=" + Showcases.projectID
                    ).ConfigureAwait(false);
                        response3.EnsureSuccessStatusCode();
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CommentsList.ItemsSource = ReplyComments;
                        // The guard avoids scrolling an empty or missing list; otherwise the view
                        // jumps to the first reply.
                        if (ReplyComments != null && ReplyComments.Count > 0)
                            CommentsList.ScrollTo(ReplyComments[0], ScrollToPosition.Start, true);
                    });
                }
            }
            catch (HttpRequestException) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (TaskCanceledException) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (Exception) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
        }
    }
}
