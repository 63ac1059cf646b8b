/*
 * Shows the signed-in user's home screen: each time the page appears it fetches the user's profile
 * from the web API, then uses that profile's username, full name, project and team to fetch their
 * notices. The notices are sorted newest first and kept in a field that the bell handler later
 * hands to the notification page. The newest notice id is compared with a stored id to pick the
 * bell's glyph and colour. A fixed list of four course pictures fills the collection, which
 * scrolls to the picture matching the user's project. Course buttons log a view and open the
 * matching detail page.
 */
using GARLALIO.Models;
using GARLALIO.預存models;
using GARLALIO.手機內存;
using GARLALIO.Views.登入頁;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Read once when the page instance is built, so every later request on this instance sends
        /// that value even if AccountService.Current changes.
        /// </summary>
        public string username = AccountService.Current;
        public UserDetail userDetail { get; set; }
        /// <summary>
        /// Index into PictureOptions that Collection_SizeChanged centres the collection on.
        /// </summary>
        public int location { get; set; }
        public List<Notification> notice { get; set; }
        /// <summary>
        /// The IDs 1 to 4 match the ClassId strings LearnMoreButton_Clicked checks and the
        /// project-to-index mapping in OnAppearing.
        /// </summary>
        public List<CoursePicture> PictureOptions { get; set; }
        public HomePage()
        {
            
            InitializeComponent();
            PictureOptions = new List<CoursePicture> {
            new CoursePicture { Source ="http://media.example/sdgs/images/2019_EHA_small.jpg"  ,Text= "R.E.A.C.T.:Energy Hero's Adventure-Change for the future",ID=1},
            new CoursePicture { Source ="http://media.example/sdgs/images/2019_EH_small.jpg"  ,Text= "Environment Healing",ID=2},
            new CoursePicture { Source ="http://media.example/sdgs/images/2019_HTW_small.png"  ,Text="Savor the Hometown Taste Worldwide,Favor the International Immigrants",ID=3},
            new CoursePicture { Source ="http://media.example/sdgs/images/2019_TSI_small.jpg"  ,Text= "Take action to save insects around us",ID=4},
            };
        }


        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Height")
            {
                // Picture height is 16% of the page height, e.g. a page height of 800 gives 800 ×
                // 0.4 × 0.4 = 128.
                PeoplePicture.HeightRequest = this.Height * 0.4 * 0.4;

            }
            if (propertyName == "Width")
            {
                collection.WidthRequest = this.Width * 0.8;

            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Emptying the items here means OnAppearing must assign PictureOptions again, which it
            // does on every visit with a network.
            collection.ItemsSource = null;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (NetWorkService.HasNetwork)
            {
                #region 取得使用者資料

                // Both requests share one try, so a failure in either shows the same alert.
                // Because userDetail is assigned before the notice request, a failed notice
                // request can leave a fresh profile alongside the notices from an earlier visit.
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        //取得個人資料
                        var response = await httpClient.GetAsync(webApi.Address + "/api/UserDetail?username=" + username);
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();
                        userDetail = JsonConvert.DeserializeObject<UserDetail>(content);
                        // The full name is built here because it is sent, URL-escaped, with the
                        // notice request and later passed to FullnameService.
                        userDetail.fullname = userDetail.firstname + " " + userDetail.lastname;
                        // A missing project is sent to the notice API as 0.
                        int? projectid = userDetail.projectID == null ? 0 : userDetail.projectID;

                        //取得公告資料
                        var response1 = await httpClient.GetAsync(String.Format("{0}/api/Notice?username={1}&fullname={2}&projectid={3}&teamid={4}", webApi.Address, userDetail.username , Uri.EscapeDataString(userDetail.fullname), projectid, userDetail.Teamid));
                        response1.EnsureSuccessStatusCode();
                        var response1Data = await response1.Content.ReadAsStringAsync();
                        var data1 = JsonConvert.DeserializeObject<IEnumerable<Notification>>(response1Data);
                        // Sorting by datetime descending makes the first element the latest
                        // notice, which the new-notice check below relies on.
                        notice = data1.OrderByDescending(p => p.datetime).ToList();
                    }
                }
                #region Exception
                catch (System.Net.Http.HttpRequestException)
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
                #endregion

                #endregion

                //確認是否有新公告
                if (notice != null && notice.Count() != 0)
                {
                    // NoticeServer.Current is parsed as an int and compared with the id of the
                    // notice that has the latest datetime; a larger id switches the bell to the
                    // yellow glyph.
                    if (notice.FirstOrDefault().id > int.Parse(NoticeServer.Current))
                    {
                        //顯示hasnew小圖示
                        belltext.Glyph = "\U0000fd35";
                        belltext.Color = Color.Yellow;
                    }
                    else
                    {
                        belltext.Glyph = "\uF09C";
                        belltext.Color = Color.White;
                    }

                }

                // Runs after the try, so when the profile request failed on a first visit the
                // layout is bound to null.
                stacklayout.BindingContext = userDetail;
                //確保UI執行緒正確顯示
                Device.BeginInvokeOnMainThread(() =>
                {
                    collection.ItemsSource = PictureOptions;
                    if (userDetail != null && userDetail.projectID != null)
                    {
                        // Maps project ids onto the four pictures: project 1 gives 0, project 4
                        // gives 3, project 5 wraps back to 0.
                        location = (userDetail.projectID.Value - 1) % 4;
                        // Removing before adding keeps exactly one subscription, even though this
                        // code runs on every appearance.
                        collection.SizeChanged -= Collection_SizeChanged;
                        collection.SizeChanged += Collection_SizeChanged;

                    }
                    // Page properties such as PictureOptions and userDetail become the binding
                    // source for the XAML.
                    BindingContext = this;
                });
                //設定個人資料
                if (FullnameService.Ishave == false && userDetail != null)
                {
                    FullnameService.Init(userDetail.fullname);
                }

            }
            else
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Alert", "Unable to connect to the network", "OK");
                });
            }
        }
        void Collection_SizeChanged(object sender, EventArgs e)
        {
            // Runs on every size change of the collection, so each resize re-centres it on the
            // user's course.
            collection.ScrollTo(location, position: ScrollToPosition.Center, animate: true);
        }
        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // Opens the Shell flyout menu.
            Shell.Current.FlyoutIsPresented = true;
        }
        async void Notify_Clicked(System.Object sender, System.EventArgs e)
        {
            // The handler casts its sender to Image, so it only works when it is attached to an
            // Image element.
            var img = (Xamarin.Forms.Image)sender;
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    // The bell stays disabled until the navigation or alert below finishes, which
                    // blocks repeated taps.
                    img.IsEnabled = false;
                });
            if (NetWorkService.HasNetwork)
            {
                #region 更改公告頁面對資料庫回傳，表示已讀取
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                            // Marks notices as read for this user. All errors are swallowed, so
                            // the notification page still opens even when the request fails.
                            var response = await httpClient.GetAsync(webApi.Address + "/api/NotificationRecord?username=" + username);
                        response.EnsureSuccessStatusCode();
                    }
                }
                #region Exception
                catch (System.Net.Http.HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception)
                {
                }
                #endregion
                #endregion


                // Passes an empty list when notices were never loaded.
                await Navigation.PushAsync(new GARLALIO.Views.首頁.notification(notice ?? new List<Notification>()));


            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
            Device.BeginInvokeOnMainThread(
               () =>
               {
                   // Re-enabled on both the network and no-network paths.
                   img.IsEnabled = true;
               });


        }
        /// <summary>
        /// 使用者記錄進入哪門課程
        /// </summary>
        /// <param name="projectid"></param>
        public async void record(int projectid)
        {
            // Without a network nothing is recorded and no alert is shown.
            if (NetWorkService.HasNetwork)
            {
                #region 記錄課程瀏覽
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        var response = await httpClient.GetAsync(string.Format("{0}/api/CourseView?username={1}&projectid={2}", webApi.Address, username,projectid));
                        response.EnsureSuccessStatusCode();
                    }
                }

                #region Exception
                catch (System.Net.Http.HttpRequestException)
                {
                    // Failures end the method silently, so a failed log never affects the caller.
                    return;
                }
                catch (TaskCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                #endregion
                #endregion

            }
           
        }
        async void LearnMoreButton_Clicked(System.Object sender, System.EventArgs e)
        {
            
            var button = (Button)sender;
            
            // record is async void and is not awaited, so the detail page opens without waiting
            // for the view log. ClassId must parse as an int here.
            record(Int32.Parse(button.ClassId));
            // A ClassId outside "1" to "4" is still logged but opens no page.
            if (button.ClassId=="1")
            {
                var coursePage = new GARLALIO.Views.首頁.Energycoursedetail();
                await Navigation.PushAsync(coursePage);
            }
            if (button.ClassId == "2")
            {
                var coursePage = new GARLALIO.Views.首頁.Environmentcoursedetail();
                await Navigation.PushAsync(coursePage);
            }
            if (button.ClassId == "3")
            {
                var coursePage = new GARLALIO.Views.首頁.Savorcoursedetail();
                await Navigation.PushAsync(coursePage);
            }
            if (button.ClassId == "4")
            {
                var coursePage = new GARLALIO.Views.首頁.Takecoursedetail();
                await Navigation.PushAsync(coursePage);
            }


        }
    }
}
