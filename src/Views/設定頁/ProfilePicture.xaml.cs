/*
 * Shows 24 selectable profile pictures and sends the chosen one's number to the web API. Each
 * image is loaded from webApi.Address + "/APP_Photo/{n}.png" and split into three lists of eight
 * (ids 1–8, 9–16, 17–24), filled the first time the page appears. Tapping a StackLayout whose
 * ClassId holds an id stores it in Current, marks that picture "Red" and all others "Gray", and
 * enables OK. OK queues a ChangePhoto request and then a UserPhoto request, both built from
 * username and Current, and closes the modal page.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARLALIO.Models;

namespace GARLALIO.Views.設定頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePicture : ContentPage
    {
        public List<ProfilePictureClass> ClassicPictures { get; set; } = new List<ProfilePictureClass>();
        public List<ProfilePictureClass> FantasyPicture { get; set; } = new List<ProfilePictureClass>();
        public List<ProfilePictureClass> MonkeyPicture { get; set; } = new List<ProfilePictureClass>();

        public int Current { get; set; }

        /// <summary>
        /// Read once, when the page is constructed, so later changes to AccountService.Current do
        /// not reach this page.
        /// </summary>
        public String username = Views.登入頁.AccountService.Current;

        public string stackid { get; set; }
        public ProfilePicture()
        {
            InitializeComponent();

            // OK stays disabled until a picture is tapped, so Current is never sent while it is
            // still 0.
            OkButton.IsEnabled = false;
            CancelButton.Text = "Cancel";
        }

        private async void CloseEditProPic_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void ChooseProfilePicture_Clicked(object sender, EventArgs e)
        {
            var stack = (StackLayout)sender;
            stackid = stack.ClassId;
            // ClassId must be a number; int.Parse throws otherwise.
            var id = int.Parse(stackid);
            Current = id;
            // Everything is reset to "Gray" first, so exactly one picture stays highlighted after
            // each tap.
            ClassicPictures.ForEach(p => { p.Color = "Gray"; });
            FantasyPicture.ForEach(p => { p.Color = "Gray"; });
            MonkeyPicture.ForEach(p => { p.Color = "Gray"; });

            // The three id ranges do not overlap, so at most one of these lookups finds a match.
            // For example, ClassId "10" matches only the FantasyPicture entry with Id 10.
            var first = ClassicPictures.SingleOrDefault(p => p.Id == id);
            var second = FantasyPicture.SingleOrDefault(p => p.Id == id);
            var third = MonkeyPicture.SingleOrDefault(p => p.Id == id);

            if (first != null)
                first.Color = "Red";

            if (second != null)
                second.Color = "Red";

            if (third != null)
                third.Color = "Red";

            if (stackid != null) 
            {
                OkButton.IsEnabled = true;
                CancelButton.IsEnabled = false;
                CancelButton.Text = "";
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs every time the page is shown, and this guard keeps the lists from
            // being filled twice.
            if (ClassicPictures.Count != 0)
                return;

            #region 頭像加入
            for (int i = 1; i < 9; i++)
            {
                ClassicPictures.Add(new ProfilePictureClass { PictureAddress = webApi.Address + "/APP_Photo/" + i.ToString() + ".png", Id = i });
            }

            for (int i = 9; i < 17; i++)
            {
                FantasyPicture.Add(new ProfilePictureClass { PictureAddress = webApi.Address + "/APP_Photo/" + i.ToString() + ".png", Id = i });
            }

            for (int i = 17; i < 25; i++)
            {
                MonkeyPicture.Add(new ProfilePictureClass { PictureAddress = webApi.Address + "/APP_Photo/" + i.ToString() + ".png", Id = i });
            }
            #endregion

            // Set after filling, because a plain List raises no change notices and the bindings
            // must read the finished lists.
            BindingContext = this;

        }

        private async void Enter_Click(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            btn.IsEnabled = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {

                        var response1 = await httpClient.GetAsync(string.Format("{0}/api/ChangePhoto?" +
                        "username={1}&photoid={2}", webApi.Address, username, Current));
                        // A non-success status throws HttpRequestException here, and the first
                        // catch below handles it.
                        response1.EnsureSuccessStatusCode();

                        if (response1.IsSuccessStatusCode)
                        {
                            // The second request is sent only after ChangePhoto has returned a
                            // success status.
                            var response2 = await httpClient.GetAsync(string.Format("{0}/api/UserPhoto?" +
                            "username={1}&photofile={2}", webApi.Address, username, Current)).ConfigureAwait(false);

                            response2.EnsureSuccessStatusCode();

                            if (response2.IsSuccessStatusCode)
                            {
                                var result = await response2.Content.ReadAsStringAsync();
                                var resultString = JsonConvert.DeserializeObject<string>(result);
                            }
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
                catch (TaskCanceledException)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
            });
            // BeginInvokeOnMainThread only queues the lambda, so the page closes without waiting
            // for the requests or any alert.
            await Navigation.PopModalAsync();
            btn.IsEnabled = true;
        }
    }
}
