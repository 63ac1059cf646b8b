/*
 * Shows one comment's replies and lets the signed-in user add a reply. The constructor stores the
 * tapped comment and its showcase. OnAppearing loads replies by showcase ID and order ID. The
 * reply handler posts a reply, reloads the same list, and sends a notice to the comment's author
 * that carries the showcase's project ID. HTTP continuations run off the UI thread, so list
 * updates go through Device.BeginInvokeOnMainThread. Tapping a reply opens a SecondComment page
 * for it.
 */
namespace GARLALIO.Views.作品集頁
{
    using GARLALIO.CustomControls;
    using GARLALIO.Models;
    using GARLALIO.Views.登入頁;
    using Xamarin.Forms;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using Newtonsoft.Json;
    using System.Threading.Tasks;


    public partial class FirstComment : ContentPage
    {

        public List<Comments> ReplyComments { get; set; } //留言與回復
        public showcase Showcases { get; set; } //作品的相關資訊

        public Comments Commentdata { get; set; } //點選到的留言內容
        /// <summary>
        /// Field initializers read the account and full name once, when the page is built, so a
        /// later change to either service is not seen by this page.
        /// </summary>
        public string username = AccountService.Current; //取得現在登入的帳號
        public string fullname = FullnameService.Fullname;    

        public FirstComment(Comments commentdata, showcase showcase)
        {
            InitializeComponent();
            Commentdata = commentdata;
            Showcases = showcase; //意義為有關此留言的(主要是為了添加更多留言時方便取得作品集所屬之專案進行推播)
            // Binding to the comment itself lets the XAML header show the comment being replied
            // to.
            BindingContext = commentdata;
        }

        protected async override void OnAppearing()//顯示特定留言的回覆與被回覆
        {
            base.OnAppearing();

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // ConfigureAwait(false) lets the rest of the method run off the UI thread,
                    // which is why the ItemsSource assignment below is dispatched to the main
                    // thread.
                    var httpResponseMessage = await httpClient.GetAsync($"{webApi.Address}/api/MoreComment?ShowcaseID={Commentdata.commentShowcaseID}&orderID={Commentdata.orderID}").ConfigureAwait(false);
                    httpResponseMessage.EnsureSuccessStatusCode();
                    var showcasecomment = await httpResponseMessage.Content.ReadAsStringAsync();
                    ReplyComments = JsonConvert.DeserializeObject<IEnumerable<Comments>>(showcasecomment).ToList();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CommentsList.ItemsSource = ReplyComments;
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
        }

        async private void CloseComment_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async private void ReplyComment_Click(object sender, EventArgs e) //對特定留言添加回覆
        {
            input.Unfocus();
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }

            try
            {
                using (var httpClient = new HttpClient())
                {
                    //先添加留言，然後在獲取作品集所有留言，目的:才能將剛剛添加的那一則留言顯示於原本的最後一則留言，如此類推
                    string text = input.Text;
                    input.Text = null;
                    // A null text box is sent as an empty escaped string; the stored order ID
                    // becomes commentReplyID, tying the new reply to this comment.
                    var httpResponseMessage = await httpClient.GetAsync($"{webApi.Address}/api/ReplyComment?username={username}&commentShowcaseID={Commentdata.commentShowcaseID}&commentType=2&commentContent={Uri.EscapeDataString(text ?? string.Empty)}&commentReplyID={Commentdata.orderID}&commentBelowID=0").ConfigureAwait(false);
                    httpResponseMessage.EnsureSuccessStatusCode();
                    string result = JsonConvert.DeserializeObject<string>(await httpResponseMessage.Content.ReadAsStringAsync());
                    // Only a "success" body triggers the reload and the notice; otherwise the list
                    // is reassigned from whatever ReplyComments already held.
                    if (result == "success")
                    {
                        // Reuses the same query as OnAppearing, so the new reply appears in the
                        // list exactly where the server orders it.
                        var httpResponseMessage2 = await httpClient.GetAsync($"{webApi.Address}/api/MoreComment?ShowcaseID={Commentdata.commentShowcaseID}&orderID={Commentdata.orderID}").ConfigureAwait(false);
                        httpResponseMessage2.EnsureSuccessStatusCode();
                        var showcasecomment = await httpResponseMessage2.Content.ReadAsStringAsync();
                        ReplyComments = JsonConvert.DeserializeObject<IEnumerable<Comments>>(showcasecomment).ToList();

                        //推播給指定貼文的留言者
                        var noticeResponse = await httpClient.GetAsync($"{webApi.Address}/api/Notice_insert?type=3&sender={Uri.EscapeDataString(fullname ?? string.Empty)}&receiver={Uri.EscapeDataString(Commentdata.username ?? string.Empty)}&showcaseid={Showcases.showcaseid}&projectid={Showcases.projectID}").ConfigureAwait(false);
                        // A failed notice throws into the catch blocks and shows the network
                        // alert, even though the reply itself was already saved.
                        noticeResponse.EnsureSuccessStatusCode();
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CommentsList.ItemsSource = ReplyComments;
                        // ReplyComments can still be null if the initial load failed and the post
                        // did not succeed, so the scroll is guarded.
                        if (ReplyComments != null && ReplyComments.Count > 0)
                            CommentsList.ScrollTo(ReplyComments[0], position: ScrollToPosition.Start, animated: true);
                    });
                }
            }
            catch (HttpRequestException)
            {
                // Catch blocks may also run off the UI thread, so alerts are dispatched to the
                // main thread.
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
        }

        private async void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs args) //即將轉移到再下一則的同個留言
        {
            CommentsList.IsEnabled = false;
            var comment = args.SelectedItem as Comments;
            if (comment != null)
            {
                // Clearing the selection raises this handler again with a null item, which the
                // null check above skips.
                CommentsList.SelectedItem = null;
                // Passing the same showcase on lets the deeper page still send notices with the
                // project ID.
                await Navigation.PushAsync(new SecondComment(comment, Showcases));
                CommentsList.IsEnabled = true;
            }
        }
    }
}
