/*
 * Backs an individual ranking screen with data fetched from a web API whose base is
 * webApi.Address. LoadData fills LoginStay, the full ranking table Data and the viewed person's
 * summary, then sets Fullname, Time, Username, the 1-based position Id and a top-100 Rankoption
 * list. change re-sorts Data by one of two counters and rebuilds both. SearchDetail queries
 * matching people and hands them to SearchPop, whose action sheet entries call SearchPeople to
 * show the chosen person. change and SearchPeople read Data, so LoadData has to complete first,
 * and any exception inside the request blocks ends in the same "Unable to connect" alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using GARLALIO.預存models;
using System.Net.Http;
using Newtonsoft.Json;
using GARLALIO.Views.登入頁;
using Xamarin.Forms;

namespace GARLALIO.Models
{
    public class IndividualRankingSearch : ViewModelBase
    {
        public List<GARLALIO.預存models.SearchPeople> SearchList
        {
            get => searchList;
            set => this.SetProperty(ref this.searchList, value);
        }
        private List<GARLALIO.預存models.SearchPeople> searchList;

        /// <summary>
        /// Action sheet built by SearchPop, which writes the backing field arc directly rather than
        /// going through this setter.
        /// </summary>
        public ActionSheetConfig Arc
        {
            get => arc;
            set => this.SetProperty(ref this.arc, value);
        }
        private ActionSheetConfig arc;
        /// <summary>
        /// Viewed person's 1-based position in Data as text, or "--" when their username is not in
        /// Data.
        /// </summary>
        public string Id
        {
            get => id;
            set => this.SetProperty(ref this.id, value);
        }
        private string id;

        /// <summary>
        /// Figure shown for the viewed person: loginCounter after a load, a search or the time mode
        /// of change, and loginDurationTotal in the other mode.
        /// </summary>
        public int Time
        {
            get => time;
            set => this.SetProperty(ref this.time, value);
        }
        private int time;

        public string Username
        {
            get => username;
            set => this.SetProperty(ref this.username, value);
        }
        private string username;
        public string Fullname
        {
            get => fullname;
            set => this.SetProperty(ref this.fullname, value);
        }
        private string fullname;

        /// <summary>
        /// At most the first 100 entries of Data, each mapped to an IndividualRanking in Data's
        /// current order.
        /// </summary>
        public List<IndividualRanking> Rankoption
        {
            get => rankoption;
            set => this.SetProperty(ref this.rankoption, value);
        }
        private List<IndividualRanking> rankoption;

        /// <summary>
        /// Full ranking table; its list order defines every rank, because ranks are taken from
        /// IndexOf.
        /// </summary>
        public List<GARLALIO.預存models.IndividualTable> Data
        {
            get => data;
            set => this.SetProperty(ref this.data, value);
        }
        private List<GARLALIO.預存models.IndividualTable> data;

        public List<GARLALIO.預存models.LoginStayTime> LoginStay
        {
            get => loginStay;
            set => this.SetProperty(ref this.loginStay, value);
        }
        /// <summary>
        /// Starts as an empty list, so readers see no entries rather than null until a load
        /// replaces it.
        /// </summary>
        private List<GARLALIO.預存models.LoginStayTime> loginStay = new List<GARLALIO.預存models.LoginStayTime>();

        public GARLALIO.預存models.IndividualSearch SearchPeopleData
        {
            get => searchPeopleData;
            set => this.SetProperty(ref this.searchPeopleData, value);
        }
        private GARLALIO.預存models.IndividualSearch searchPeopleData;

        /// <summary>
        /// Runs four GETs in order on one HttpClient. A failing status throws from
        /// EnsureSuccessStatusCode, skips the remaining requests and is reported by an alert rather
        /// than rethrown, so callers cannot tell that the load failed.
        /// </summary>
        public async System.Threading.Tasks.Task LoadData(string username, string flag)
        {
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    #region LoginStay
                    // flag is passed through unchanged as a query value and only affects
                    // LoginStay.
                    var LoginStayReq = await http.GetAsync(webApi.Address + "/api/LoginStay?username=" + username + "&flag=" + flag);
                    LoginStayReq.EnsureSuccessStatusCode();
                    var LoginStayrawData = await LoginStayReq.Content.ReadAsStringAsync();

                    LoginStay = JsonConvert.DeserializeObject<IEnumerable<LoginStayTime>>(LoginStayrawData).ToList();
                    #endregion

                    #region RankingAllData
                    var ReqData = await http.GetAsync(webApi.Address + "/api/IndividualRankingTable");
                    ReqData.EnsureSuccessStatusCode();

                    var rawData = await ReqData.Content.ReadAsStringAsync();
                    // Kept in server order with no sort here, so the initial ranks follow the
                    // response.
                    Data = JsonConvert.DeserializeObject<IEnumerable<IndividualTable>>(rawData).ToList();

                    #endregion

                    #region SearchPeople

                    var ReqData2 = await http.GetAsync(webApi.Address + "/api/IndividualRankingSearch?username=" + username);
                    ReqData2.EnsureSuccessStatusCode();

                    var rawData2 = await ReqData2.Content.ReadAsStringAsync();
                    SearchPeopleData = JsonConvert.DeserializeObject<IndividualSearch>(rawData2);
                    #endregion
                    #region Binding
                    Fullname = SearchPeopleData.fullname;
                    Time = SearchPeopleData.loginCounter;
                    Username = SearchPeopleData.username;


                    // SingleOrDefault expects at most one row per username; a match at index 4,
                    // for example, gives Id "5".
                    var rank = Data.SingleOrDefault(p => p.username == username);
                    if (rank != null)
                    {
                        Id = (Data.IndexOf(rank) + 1).ToString();
                    }
                    else
                    {
                        Id = "--";
                    }
                    #endregion
                    #region Add Views

                    // Only the status of this request is checked and its body is unused; the
                    // bindings above are already set, so a failure here leaves them in place but
                    // still raises the alert.
                    var DataReqView = await http.GetAsync(webApi.Address + "/api/IndividualView?username=" + username);
                    DataReqView.EnsureSuccessStatusCode();
                    #endregion
                }
            }
            catch (System.Net.Http.HttpRequestException httpEx)
            {
                // The alert is posted to the main thread, and the exception is not passed on.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (System.Threading.Tasks.TaskCanceledException taskEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            // Runs even after a caught failure: if Data was set by this load or an earlier one,
            // Rankoption is rebuilt from it.
            if (Data != null)
            {
                Rankoption = Data.ConvertAll(ToTimeRanking).Take(100).ToList();
            }
        }

        /// <summary>
        /// Rank is the item's current position in Data plus one, so it shifts when change re-sorts
        /// Data; the value shown is totalCount.
        /// </summary>
        public IndividualRanking ToTimeRanking(IndividualTable p)
        {
            return new IndividualRanking(p.username, p.firstname + " " + p.lastname, p.totalCount, Data.IndexOf(p) + 1);
        }
        /// <summary>
        /// Same as ToTimeRanking, but the value shown is totalduringCount.
        /// </summary>
        public IndividualRanking ToFrequencyRanking(IndividualTable p)
        {
            return new IndividualRanking(p.username, p.firstname + " " + p.lastname, p.totalduringCount, Data.IndexOf(p) + 1);
        }
        /// <summary>
        /// 快速選擇時間區間
        /// </summary>
        public async System.Threading.Tasks.Task update(string username, string flag)
        {
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    #region LoginStay
                    // Refreshes only LoginStay for the given flag; Data, the ranks and the summary
                    // stay as they were.
                    var LoginStayReq = await http.GetAsync(webApi.Address + "/api/LoginStay?username=" + username + "&flag=" + flag);
                    LoginStayReq.EnsureSuccessStatusCode();
                    var LoginStayrawData = await LoginStayReq.Content.ReadAsStringAsync();

                    LoginStay = JsonConvert.DeserializeObject<IEnumerable<LoginStayTime>>(LoginStayrawData).ToList();
                    #endregion

                }
            }
            catch (System.Net.Http.HttpRequestException httpEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (System.Threading.Tasks.TaskCanceledException taskEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
        }


        /// <summary>
        /// Switches the ranking mode: true orders by totalCount with ties broken by
        /// totalduringCount, false does the reverse. Data is replaced by the sorted list, so all
        /// later IndexOf-based ranks follow the new order.
        /// </summary>
        public async void change(bool time)
        {
            if (Data == null)
            {
                return;
            }
            if (time)
            {
                Data = Data.OrderByDescending(p => p.totalCount).ThenByDescending(s => s.totalduringCount).ToList();
                Rankoption = Data.ConvertAll(ToTimeRanking).Take(100).ToList();
                // Falls back to 0 when no summary has been loaded yet.
                Time = SearchPeopleData?.loginCounter ?? 0;
            }
            else
            {
                Data = Data.OrderByDescending(p => p.totalduringCount).ThenByDescending(s => s.totalCount).ToList();
                Rankoption = Data.ConvertAll(ToFrequencyRanking).Take(100).ToList();
                Time = SearchPeopleData?.loginDurationTotal ?? 0;
            }


            // Uses the username field, i.e. the person last shown through LoadData or
            // SearchPeople, not the current account.
            var rank = Data.SingleOrDefault(p => p.username == username);
            if (rank != null)
            {
                Id = (Data.IndexOf(rank) + 1).ToString();
            }
            else
            {
                Id = "--";
            }
        }
        /// <summary>
        /// Loads the chosen person's summary into the same bindings as LoadData, and returns
        /// silently when NetWorkService.HasNetwork is false.
        /// </summary>
        public async void SearchPeople(string username)
        {
            if (!NetWorkService.HasNetwork)
            {
                return;
            }

            try
            {
                using (HttpClient http = new HttpClient())
                {
                    // Sends the current account together with the searched username; only the
                    // status is checked, and a failure here skips loading the summary.
                    var DataReqView = await http.GetAsync(webApi.Address + "/api/Individual_SearchDetail?username=" + AccountService.Current + "&SearchPeople=" + username);
                    DataReqView.EnsureSuccessStatusCode();

                    var ReqData2 = await http.GetAsync(webApi.Address + "/api/IndividualRankingSearch?username=" + username);
                    ReqData2.EnsureSuccessStatusCode();

                    var rawData2 = await ReqData2.Content.ReadAsStringAsync();
                    SearchPeopleData = JsonConvert.DeserializeObject<IndividualSearch>(rawData2);
                    #region Binding
                    Fullname = SearchPeopleData.fullname;
                    Time = SearchPeopleData.loginCounter;
                    Username = SearchPeopleData.username;


                    // Needs Data from LoadData; if Data is still null, this lookup throws and the
                    // general catch shows the alert.
                    var rank = Data.SingleOrDefault(p => p.username == username);
                    if (rank != null)
                    {
                        Id = (Data.IndexOf(rank) + 1).ToString();
                    }
                    else
                    {
                        Id = "--";
                    }
                    #endregion
                }
            }
            catch (System.Net.Http.HttpRequestException httpEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (System.Threading.Tasks.TaskCanceledException taskEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
        }

        public async System.Threading.Tasks.Task SearchDetail(string key)
        {
            // Starts empty, so on any failure SearchPop still runs and shows the no-match entry.
            List<GARLALIO.預存models.SearchPeople> Users = new List<GARLALIO.預存models.SearchPeople>();
            try
            {
                using (HttpClient http = new HttpClient())
                {

                    var ReqData = await http.GetAsync(webApi.Address + "/api/SearchPeople?condition=" + key);
                    ReqData.EnsureSuccessStatusCode();

                    var rawData = await ReqData.Content.ReadAsStringAsync();
                    Users = JsonConvert.DeserializeObject<IEnumerable<GARLALIO.預存models.SearchPeople>>(rawData).ToList();

                    Users.ForEach(p => {
                        // Builds the sheet label: firstname "Ann", lastname "Lee" and username
                        // "al" give "Ann Lee(al)".
                        p.fullname = p.firstname + " " + p.lastname + "(" + p.username + ")";
                    });
                    // Sent after Users is filled, so if this request fails the people found are
                    // still shown, along with the alert.
                    var DataReqView = await http.GetAsync(webApi.Address + "/api/Individual_Search?username=" + AccountService.Current + "&keyword=" + key);
                    DataReqView.EnsureSuccessStatusCode();
                }
            }
            catch (System.Net.Http.HttpRequestException httpEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (System.Threading.Tasks.TaskCanceledException taskEx)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            SearchPop(Users);
        }
        /// <summary>
        /// Builds a new sheet on every call, titled "Select" with a "Done" cancel button; showing
        /// the sheet is left to the caller.
        /// </summary>
        public void SearchPop(List<GARLALIO.預存models.SearchPeople> list)
        {
            arc = new ActionSheetConfig();

            arc.SetTitle("Select");
            arc.SetCancel("Done");

            if (list.Count() == 0)
            {
                // Placeholder row with no action, so the sheet is never empty.
                arc.Add("There is no matching data for your query", null, null);
            }
            for (int i = 0; i < list.Count(); i++)
            {
                // Copied into a per-iteration local so each lambda keeps its own username;
                // capturing i instead would read the value it holds after the loop ends.
                var t = list[i].username;
                arc.Add(list[i].fullname, () => SearchPeople(t), null);
            }
        }
    }
}
