/*
 * Drives a search page: a typed keyword is recorded in an in-memory history list and sent to the
 * web API, and the people returned fill a suggestion list that replaces the history view. Two
 * observable collections back the two list views, so adding or clearing items updates the screen
 * directly. Searching and closing the suggestions toggle the same controls in opposite directions,
 * so the two handlers must stay in step. Tapping a suggestion requests member detail and opens a
 * popup for that user.
 */
using GARLALIO.CustomControls;
using GARLALIO.Models;
using GARLALIO.Views.登入頁;
using GARLALIO.預存models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace GARLALIO.Views.搜尋頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        #region ClearStacklayout
        ClearStacklayoutViewModel clearStacklayoutViewModel;
        #endregion
        /// <summary>
        /// Read once when the page is built, so searches use the account that was current at that
        /// moment.
        /// </summary>
        public string username = AccountService.Current;
        ObservableCollection<string> SearchRecord = new ObservableCollection<string>();
        /// <summary>
        /// Each item's fullname is filled in by the search handler before it is added here.
        /// </summary>
        ObservableCollection<SearchPeople> SearchSuggestion = new ObservableCollection<SearchPeople>();
        public Search()
        {
            // The view model is the binding context, and its IsClearVisible flag controls the
            // clear-history control.
            BindingContext = clearStacklayoutViewModel = new ClearStacklayoutViewModel();
            InitializeComponent();
            SearchRecordListView.ItemsSource = SearchRecord;
            SearchSuggestionListView.ItemsSource = SearchSuggestion;
            HistoryRecordLabel.IsVisible = true;
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }
        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            if (!NetWorkService.HasNetwork) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }

            SearchEntry.Unfocus();
            // An empty keyword and a short one get the same message, so "ab" (length 2) is
            // rejected just like "".
            if (string.IsNullOrEmpty(SearchEntry.Text)) { await DisplayAlert("Alert", "Keyword must be at least 3 characters", "OK"); return; }
            if (SearchEntry.Text.Length < 3) { await DisplayAlert("Alert", "Keyword must be at least 3 characters", "OK"); return; }

            if (!string.IsNullOrEmpty(SearchEntry.Text))
            {
                HistoryRecordLabel.IsVisible = false;
                // New keywords go to index 0, so the newest is shown first; repeating a keyword
                // adds another entry.
                SearchRecord.Insert(0, SearchEntry.Text);
                clearStacklayoutViewModel.IsClearVisible = true;
                RecordStackLayout.IsVisible = false;
                SearchSuggestionListView.IsVisible = true;
                SearchButton.IsVisible = false;
                CloseSuggestionButton.IsVisible = true;
                // The entry is locked while results are shown, and only
                // CloseSuggestionButton_Clicked unlocks it.
                SearchEntry.IsReadOnly = true;

                try
                {
                    using (var client = new HttpClient())
                    {
                        var response = await client.GetAsync(webApi.Address + "/api/SearchMembers?username=" + username + "&keyword=" + SearchEntry.Text);
                        response.EnsureSuccessStatusCode();
                        var response1 = await client.GetAsync(webApi.Address + "/api/SearchPeople?condition=" + SearchEntry.Text);
                        response1.EnsureSuccessStatusCode();
                        var SearchMemberDetail = JsonConvert.DeserializeObject<IEnumerable<SearchPeople>>(await response1.Content.ReadAsStringAsync()).ToList();
                        // The display name is built from the parts, for example "Ann Lee(alee)".
                        SearchMemberDetail.ForEach(p => p.fullname = $"{p.firstname} {p.lastname}({p.username})");
                        // Results from an earlier search are removed before the new ones are
                        // added.
                        SearchSuggestion.Clear();
                        foreach (SearchPeople p in SearchMemberDetail)
                        {
                            SearchSuggestion.Add(p);
                        }
                        // When results exist, the list jumps back to the first one without
                        // animation.
                        if (SearchSuggestion.Count() != 0)
                            SearchSuggestionListView.ScrollTo(SearchSuggestion[0], ScrollToPosition.Start, false);

                        else
                        {
                            // With no matches, the empty list is hidden and the nodata view is
                            // shown in its place.
                            SearchSuggestionListView.IsVisible = false;
                            nodata.IsVisible = true;
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    // The alert is queued on the UI thread, and the page stays in results mode.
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
            }
        }
        private void CloseSuggestionButton_Clicked(object sender, EventArgs e)
        {
            // Undoes each change the search handler made, and also hides the nodata view. The
            // history list itself is kept.
            SearchEntry.IsReadOnly = false;
            RecordStackLayout.IsVisible = true;
            SearchSuggestionListView.IsVisible = false;
            SearchButton.IsVisible = true;
            CloseSuggestionButton.IsVisible = false;
            SearchEntry.Text = "";

            nodata.IsVisible = false;
        }
        private void ClearHistory_Clicked(object sender, EventArgs e)
        {
            // Clearing the collection empties the history list, and the placeholder label comes
            // back.
            SearchRecord.Clear();
            HistoryRecordLabel.IsVisible = true;
            clearStacklayoutViewModel.IsClearVisible = false;
        }
        private async void MorePeopleInformation_Clicked(object sender, EventArgs e)
        {
            StackLayout thisstacklayout = (StackLayout)sender;
            // The tapped row's ClassId carries that person's username, which hides the page's own
            // username field in this method.
            string username = thisstacklayout.ClassId;
            if (!NetWorkService.HasNetwork) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            try
            {
                using (var client = new HttpClient())
                {
                    // The current account and the tapped person are both sent as query values.
                    var response = await client.GetAsync(webApi.Address + "/api/SearchMembersDetail?username=" + AccountService.Current + "&SearchPeople=" + username);
                    response.EnsureSuccessStatusCode();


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
            // The popup gets the tapped person's username.
            await Navigation.PushPopupAsync(new SearchMemberPopupPage(username), true);
        }
    }
}
