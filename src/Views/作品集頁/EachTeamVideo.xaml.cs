/*
 * Shows one team's showcase entries for a project as a list, next to a team summary panel. The
 * constructor converts the passed showcase records into Showcase2 items sorted by week. On first
 * appearance their file addresses are rewritten into thumbnail addresses. The list is then bound,
 * team data is fetched from the web API by project and team ID, and view, star and comment totals
 * summed from the showcases are written onto that team data before it is bound to the summary
 * panel. Tapping a cell opens the matching original showcase record in a new page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GARLALIO.Models;
using GARLALIO.預存models;
using GARLALIO.Views.首頁;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.作品集頁
{
	public partial class EachTeamVideo : ContentPage
	{
		/// <summary>
		/// Guards the thumbnail rewrite so that when OnAppearing runs again, addresses that were
		/// already rewritten do not get the thumbnail suffix a second time.
		/// </summary>
		private bool fileAddrResolved;
		public int ProjectID { get; set; }
		public int TeamID { get; set; }
		public TeamData TeamData { get; set; }
		public List<showcase> showcases { get; set; }
		public List<Showcase2> TeamShowcases { get; set; }
		public EachTeamVideo(List<showcase> showCases, int teamID, int projectID)
		{
	        InitializeComponent();
			ProjectID = projectID;
			TeamID = teamID;
			this.showcases = showCases;
			// Sorting by weekID ascending shows the entries week by week, whatever order they were
			// passed in.
			TeamShowcases = showcases.ConvertAll(ToShowcase2).OrderBy(p => p.weekID).ToList();
		}
		/// <summary>
		/// Copies each field in turn, so the argument order must match the parameter order of the
		/// Showcase2 constructor.
		/// </summary>
		public static Showcase2 ToShowcase2(showcase p)
		{
			return new Showcase2(p.countryName, p.hwTitle, p.weekID, p.homeworkName, p.fileAddr, p.rubricTotalScore, p.viewCount, p.rubricSubmitCount, p.homeworkUploadTime, p.projectID, p.teamID, p.teamCaptain, p.COCPoint, p.homeworkID, p.projectName, p.showcaseCommentCount, p.showcaseid, p.teamName);
		}
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// The widths are recomputed each time the page width changes; for example, a page 400
			// units wide gives the image frame 320 and the stack 120.
			if (propertyName == "Width")
			{
				ImageFrame.WidthRequest = Width * 0.8;
				NoUseStack.WidthRequest = Width * 0.3;
			}
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (!fileAddrResolved)
			{
				TeamShowcases.ForEach(p => p.fileAddr = GetThumbnailAddress(p.fileAddr));
				fileAddrResolved = true;
			}
			Device.BeginInvokeOnMainThread(() =>
			{
				WorkListView.ItemsSource = TeamShowcases;
			});
			try
			{
				using (HttpClient httpClient = new HttpClient())
				{
					// With continueOnCapturedContext set to false, the code after this await may
					// run off the UI thread, so the UI updates below go through
					// BeginInvokeOnMainThread.
					HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"{webApi.Address}/api/TeamData?projectID={ProjectID}&teamID={TeamID}").ConfigureAwait(continueOnCapturedContext: false);
					httpResponseMessage.EnsureSuccessStatusCode();
					string json = await httpResponseMessage.Content.ReadAsStringAsync();
					// Only the first team record in the returned collection is kept.
					TeamData = JsonConvert.DeserializeObject<IEnumerable<TeamData>>(json).ToList()[0];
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
				// Any other failure, such as a parse error, shows the same alert, and TeamData
				// keeps its previous value, which is null on first load.
				Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK"));
			}
			int totalView = 0;
			int totalStarScore = 0;
			int totalComment = 0;
			int totalStar = 0;
			if (TeamShowcases.Count() != 0)
			{
				foreach (Showcase2 teamShowcase in TeamShowcases)
				{
					totalView += teamShowcase.viewCount;
					totalStarScore += teamShowcase.rubricTotalScore;
					totalComment += teamShowcase.showcaseCommentCount;
					totalStar += teamShowcase.rubricSubmitCount;
				}
				// When TeamData is still null, the totals are computed but not stored.
				if (TeamData != null)
				{
					TeamData.TotalView = totalView;
					TeamData.TotalStar = totalStar;
					TeamData.TotalComment = totalComment;
					// This is integer division, so scores totalling 17 over 4 showcases give 4.
					TeamData.starScore = totalStarScore / TeamShowcases.Count();
				}
				Device.BeginInvokeOnMainThread(() =>
				{
					nodata.IsVisible = false;
					WorkListView.IsVisible = true;
				});
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					nodata.IsVisible = true;
					WorkListView.IsVisible = false;
				});
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				Teamfile.BindingContext = TeamData;
			});
		}
		private async void CloseVideo_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}
		private async void ViewCell_Tapped(object sender, EventArgs e)
		{
			// The list is disabled while the push runs so a second tap cannot open another page,
			// and it is enabled again once PushAsync completes.
			WorkListView.IsEnabled = false;
			// The cell's ClassId holds the showcase id as text. The lookup uses the original
			// showcases list, so ShowcaseContent receives the file address before any thumbnail
			// rewrite.
			int showcaseid = Convert.ToInt32(((ViewCell)sender).ClassId);
			showcase showcase = showcases.Where(p => p.showcaseid == showcaseid).ToList()[0];
			if (showcase != null)
			{
				await Navigation.PushAsync(new ShowcaseContent(showcase));
				WorkListView.IsEnabled = true;
			}
		}
		/// <summary>
		/// Compares the text after the last dot exactly, so only all-lowercase or all-uppercase
		/// image extensions match. "photo.PNG" becomes "photo_small.jpg", while "clip.mp4" or
		/// "a.Png" becomes "clip.jpg" or "a.jpg", each prefixed with the media host.
		/// </summary>
		internal static string GetThumbnailAddress(string file)
		{
			if (file.Split('.').LastOrDefault() == "png" || file.Split('.').LastOrDefault() == "jpg" || file.Split('.').LastOrDefault() == "gif" || file.Split('.').LastOrDefault() == "jpeg" || file.Split('.').LastOrDefault() == "JPG" || file.Split('.').LastOrDefault() == "PNG" || file.Split('.').LastOrDefault() == "GIF" || file.Split('.').LastOrDefault() == "JPEG")
			{
				return "http://media.example/hw/" + System.IO.Path.ChangeExtension(file, null) + "_small.jpg";
			}
			return "http://media.example/hw/" + System.IO.Path.ChangeExtension(file, null) + ".jpg";
		}
	}
}
