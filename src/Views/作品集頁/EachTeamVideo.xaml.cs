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
			List<Showcase2> list = showcases.ConvertAll(new Converter<showcase, Showcase2>(PointFToPoint));
			TeamShowcases = list.OrderBy((Showcase2 p) => p.weekID).ToList();
		}
		public static Showcase2 PointFToPoint(showcase p)
		{
			return new Showcase2(p.countryName, p.hwTitle, p.weekID, p.homeworkName, p.fileAddr, p.rubricTotalScore, p.viewCount, p.rubricSubmitCount, p.homeworkUploadTime, p.projectID, p.teamID, p.teamCaptain, p.COCPoint, p.homeworkID, p.projectName, p.showcaseCommentCount, p.showcaseid, p.teamName);
		}
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == "Width")
			{
				double width = base.Width;
				ImageFrame.WidthRequest = width * 0.8;
				NoUseStack.WidthRequest = width * 0.3;
			}
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (!fileAddrResolved)
			{
				TeamShowcases.ForEach(delegate (Showcase2 p)
				{
					p.fileAddr = th(p.fileAddr);
				});
				fileAddrResolved = true;
			}
			Device.BeginInvokeOnMainThread(delegate
			{
				WorkListView.ItemsSource = TeamShowcases;
			});
			try
			{
				using (HttpClient httpClient = new HttpClient())
				{
					HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"{webApi.Address}/api/TeamData?projectID={ProjectID}&teamID={TeamID}").ConfigureAwait(continueOnCapturedContext: false);
					httpResponseMessage.EnsureSuccessStatusCode();
					string json = await httpResponseMessage.Content.ReadAsStringAsync();
					TeamData = JsonConvert.DeserializeObject<IEnumerable<TeamData>>(json).ToList()[0];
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
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			if (TeamShowcases.Count() != 0)
			{
				foreach (Showcase2 teamShowcase in TeamShowcases)
				{
					num += teamShowcase.viewCount;
					num2 += teamShowcase.rubricTotalScore;
					num3 += teamShowcase.showcaseCommentCount;
					num4 += teamShowcase.rubricSubmitCount;
				}
				if (TeamData != null)
				{
					TeamData.TotalView = num;
					TeamData.TotalStar = num4;
					TeamData.TotalComment = num3;
					TeamData.starScore = num2 / TeamShowcases.Count();
				}
				Device.BeginInvokeOnMainThread(delegate
				{
					nodata.IsVisible = false;
					WorkListView.IsVisible = true;
				});
			}
			else
			{
				Device.BeginInvokeOnMainThread(delegate
				{
					nodata.IsVisible = true;
					WorkListView.IsVisible = false;
				});
			}

			Device.BeginInvokeOnMainThread(delegate
			{
				Teamfile.BindingContext = TeamData;
			});
		}
		private async void CloseVideo_Clicked(object sender, EventArgs e)
		{
			await base.Navigation.PopAsync();
		}
		private async void ViewCell_Tapped(object sender, EventArgs e)
		{
			WorkListView.IsEnabled = false;
			int showcaseid = Convert.ToInt32(((ViewCell)sender).ClassId);
			showcase showcase = showcases.Where((showcase p) => p.showcaseid == showcaseid).ToList()[0];
			if (showcase != null)
			{
				await base.Navigation.PushAsync(new ShowcaseContent(showcase));
				WorkListView.IsEnabled = true;
			}
		}
		internal static string th(string file)
		{
			if (file.Split('.').LastOrDefault() == "png" || file.Split('.').LastOrDefault() == "jpg" || file.Split('.').LastOrDefault() == "gif" || file.Split('.').LastOrDefault() == "jpeg" || file.Split('.').LastOrDefault() == "JPG" || file.Split('.').LastOrDefault() == "PNG" || file.Split('.').LastOrDefault() == "GIF" || file.Split('.').LastOrDefault() == "JPEG")
			{
				string[] array = file.Split('.');
				return "http://media.example/hw/" + array[0] + "_small.jpg";
			}
			string[] array2 = file.Split('.');
			return "http://media.example/hw/" + array2[0] + ".jpg";
		}
	}
}
