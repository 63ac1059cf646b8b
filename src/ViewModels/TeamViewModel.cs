/*
 * Loads a project's team list from the web API, ranks the teams by COCPoint, and later fills one
 * team's activity details into its matching list entry. LoadProject first sends a page-view or
 * team-choice request, then fetches the team names and assigns shared ranks. LoadData(teamid,
 * projectid) fetches one team's activity and copies it onto the TeamRanking entry with that
 * teamID, so it only has an effect after LoadProject has filled the list. Any failed request shows
 * a network alert instead of throwing.
 */
using GARLALIO.Models;
using GARLALIO.Views.登入頁;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GARLALIO.ViewModels
{
    public class TeamViewModel : ViewModelBase
    {
        #region 傳遞變數
        private List<TeamModel> teamRanking;

        public List<TeamModel> TeamRanking
        {
            get { return teamRanking; }
            set { SetProperty(ref teamRanking, value); }
        }
        /// <summary>
        /// Raw activity response for the team most recently requested by LoadData(teamid,
        /// projectid); it is reset to null before each fetch.
        /// </summary>
        private GARLALIO.預存models.TeamRanking dataOfTeam;

        public GARLALIO.預存models.TeamRanking DataOfTeam
        {
            get { return dataOfTeam; }
            set { SetProperty(ref dataOfTeam, value); }
        }
        #endregion

        public async void LoadData(int projectId)
        {
            LoadProject(projectId);
        }

        /// <summary>
        /// With first true it sends a TeamPageView request for the current account; otherwise it
        /// sends TeamChoose with projectId as the teamid. Either way it then loads the team names
        /// for projectId.
        /// </summary>
        public async void LoadProject(int projectId,bool first= true)
        {
            if(projectId == -1)
            {
                TeamRanking.Clear();
            }
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    if (!first)
                    {
                        var response2 = await httpClient.GetAsync(string.Format("{0}/api/TeamChoose?username={1}&teamid={2}", webApi.Address, AccountService.Current, projectId));
                        response2.EnsureSuccessStatusCode();
                    }
                    else
                    {
                        var response0 = await httpClient.GetAsync(webApi.Address + "/api/TeamPageView?username=" + AccountService.Current);
                        response0.EnsureSuccessStatusCode();
                    }
                    // An error status here or in the request above throws, so the catch blocks
                    // below run and TeamRanking keeps its previous value.
                    var response = await httpClient.GetAsync(string.Format("{0}/api/TeamName?projectID={1}", webApi.Address, projectId));
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStringAsync();
                    TeamRanking = JsonConvert.DeserializeObject<IEnumerable<TeamModel>>(content).ToList();
                }
            }
            catch (System.Net.Http.HttpRequestException) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (System.Threading.Tasks.TaskCanceledException) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (System.Exception) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }

            // Still runs after a failed request, so ranks are rebuilt from the old list, or from
            // an empty list if none was loaded yet.
            TeamRanking = (TeamRanking ?? new List<TeamModel>()).OrderByDescending(p => p.COCPoint).ToList(); //依總積分排序車隊

            // Tied teams share a rank and the next score takes the next number, so points 50, 50,
            // 40 give ranks 1, 1, 2.
            int current = 1;
            for (int i = 0; i < TeamRanking.Count(); i++)
            {
                if (i != 0 && TeamRanking[i-1].COCPoint != TeamRanking[i].COCPoint)//如果和前面一隻車積分不同  名次+1不然和前一隻車名次積分一樣
                {
                    current++;
                }
                TeamRanking[i].id = current;//名次
                TeamRanking[i].Chevron = Views.隊伍排名頁.RankPage.ChevronRight;
                // Placeholder title that stays until LoadData(teamid, projectid) succeeds for this
                // team.
                TeamRanking[i].Title = "Loading..."; //未載入
            }
        }

        /// <summary>
        /// Fetches one team's activity and writes it onto that team's TeamRanking entry, which
        /// binds the details to the row already on screen.
        /// </summary>
        public async void LoadData(int teamid, int projectid)
        {
            DataOfTeam = null;
            try
            {
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    var response = await httpClient.GetAsync(string.Format("{0}/api/TeamRanking?teamID={1}&projectID={2}", webApi.Address, teamid, projectid));
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStringAsync();
                    DataOfTeam = JsonConvert.DeserializeObject<GARLALIO.預存models.TeamRanking>(content);
                }
            }
            catch (System.Net.Http.HttpRequestException) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (System.Threading.Tasks.TaskCanceledException) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
            catch (System.Exception) { Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK")); }

            //確認后台有回傳
            var teamRanking = TeamRanking?.SingleOrDefault(p => p.teamID == teamid);
            // Leaves the row unchanged if the team is not in the list or the fetch failed, so its
            // title stays "Loading...".
            if (teamRanking == null || DataOfTeam == null)
            {
                return;
            }
            teamRanking.Login = DataOfTeam.login;
            teamRanking.Mail = DataOfTeam.mail;
            teamRanking.Received = DataOfTeam.received;
            teamRanking.Artifact = DataOfTeam.artifact;
            teamRanking.Forum = DataOfTeam.forum;
            teamRanking.Title = $"This Week's Team Activity of {teamRanking.teamName}";

        }
    }


}
