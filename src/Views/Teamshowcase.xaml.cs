/*
 * Shows a team's showcase items sorted by week, plus a summary of the team's data. The constructor
 * keeps both the passed list and a week-ordered copy. On each appearance the page turns relative
 * file paths into image URLs and binds the sorted list. It then fetches the team record from the
 * web API for the stored project and team IDs, sums view, comment and rubric counts over the items
 * into that record, and binds it on the main thread. Selecting an item opens its content page.
 */
using GARLALIO.Models;
using GARLALIO.Views.作品集頁;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views
{
    /// <summary>
    /// 小組簡報連結
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Teamshowcase : ContentPage
    {
        public int ProjectID { get; set; }
        public int TeamID { get; set; }
        public List<showcase> TeamShowCase { get; set; }
        public TeamData TeamData { get; set; }
        public List<showcase> showcases { get; set; }
        /// <summary>
        /// 小組簡報
        /// </summary>
        /// <param name="showCases">小組簡報作品</param>
        /// <param name="teamID">小組ID</param>
        /// <param name="projectID">專案ID</param>
        public Teamshowcase(List<showcase> showCases,int teamID,int projectID)
        {
            InitializeComponent();
            ProjectID = projectID;
            TeamID = teamID;
            // The sorted list feeds the list view and the totals, while the original list is kept
            // for lookups on selection.
            TeamShowCase = showCases.OrderBy(p => p.weekID).ToList();
            showcases = showCases;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            TeamShowCase.ForEach(p=> {
                // Values that already start with http are left alone, so later appearances do not
                // rewrite an address a second time.
                if (!p.fileAddr.StartsWith("http"))
                    p.fileAddr = ToImageUrl(p.fileAddr);
            });
            TeamShowcase.ItemsSource = TeamShowCase;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // ConfigureAwait(false) lets the rest of the method resume off the UI thread,
                    // which is why the alerts and the final binding go back through
                    // BeginInvokeOnMainThread.
                    var response = await httpClient.GetAsync(webApi.Address+ $"/api/TeamData?projectID={ProjectID}&teamID={TeamID}").ConfigureAwait(continueOnCapturedContext: false);
                    response.EnsureSuccessStatusCode();

                    string responseString = await response.Content.ReadAsStringAsync();
                    // Only the first record of the returned array is used; an empty array throws
                    // at the index and is handled by the general catch.
                    TeamData = JsonConvert.DeserializeObject<IEnumerable<TeamData>>(responseString).ToList()[0];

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
            // When the request fails on first appearance, no totals are computed and the summary
            // stays unbound.
            if (TeamData == null)
                return;
            int TView = 0;
            int TstarScoreCount = 0;
            int TCommentCount = 0;
            int TstarCount = 0;
            foreach(var item in TeamShowCase)
            {
                TView += item.viewCount;
                TstarScoreCount += item.rubricTotalScore;
                TCommentCount += item.showcaseCommentCount;
                TstarCount += item.rubricSubmitCount;
            }
            TeamData.TotalView = TView;
            TeamData.TotalStar = TstarCount;
            TeamData.TotalComment = TCommentCount;
            // Integer division of the summed rubric score by the item count, e.g. 17 over 4 items
            // gives 4; zero items give 0 instead of dividing by zero.
            TeamData.starScore = TeamShowCase.Count() == 0 ? 0 : TstarScoreCount/ TeamShowCase.Count();
            Device.BeginInvokeOnMainThread(() =>
            {
                Teamfile.BindingContext = TeamData;
            });
        }

        async void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var ShowcaseData = args.SelectedItem as showcase;
            // Looks the item up by showcaseid in the unsorted list; a null selection skips
            // navigation.
            var all = showcases.SingleOrDefault(p => p.showcaseid == ShowcaseData?.showcaseid);
            if (ShowcaseData != null)
            {
                await Navigation.PushAsync(new ShowcaseContent(all));
            }
        }

        internal static string ToImageUrl(string file)
        {
            // ChangeExtension with null drops the extension, so "a/b.png" becomes "a/b.jpg" under
            // the fixed image base.
            return "http://homework.example/images/" + System.IO.Path.ChangeExtension(file, null) + ".jpg";
           
        }
    }
}
