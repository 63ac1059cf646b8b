/*
 * Shows a popup with one user's details, loaded from the web API by the username passed to the
 * constructor. When the page appears it fetches and deserializes the record, builds a full name,
 * and only then binds the page to itself. Width changes size the detail stack, and the close
 * button dismisses the popup.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using GARLALIO.預存models;
namespace GARLALIO.Views.搜尋頁
{
	public partial class SearchMemberPopupPage
	{
		public string Username { get; set; }
		public UserDetail userDetail { get; set; }

		public SearchMemberPopupPage(string username)
		{
			InitializeComponent();
			Username = username;
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				using (HttpClient client = new HttpClient())
				{
					// The username is appended to the query string as given, without encoding.
					HttpResponseMessage response = await client.GetAsync(webApi.Address + "/api/UserDetail?username=" + Username);
					response.EnsureSuccessStatusCode();
					var content = await response.Content.ReadAsStringAsync();
					userDetail = JsonConvert.DeserializeObject<UserDetail>(content);
					userDetail.fullname = userDetail.firstname + " " + userDetail.lastname;
				}
			}
			catch (HttpRequestException) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
			catch (TaskCanceledException) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
			catch (Exception) { Device.BeginInvokeOnMainThread(() => DisplayAlert("Alert", "Unable to connect to the network", "OK")); }
			// Binding is set after the load so the bindings read the fetched details; it also runs
			// after a failure.
			BindingContext = this;
		}
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if(propertyName == nameof(Width))
			{
				// The detail stack stays at 60% of the page width, e.g. 500 wide gives 300.
				DetailStack.WidthRequest = Width * 0.6;
			}
		}

		private async void ChooseCourseClose_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync(true);
		}
	}
}
