/*
 * Shows four fixed course cards and reacts when a card's button is clicked. The click handler
 * reads the button's ClassId, sends a course-view record for the current user to the web API
 * without waiting for it, then pushes the matching detail page. Width changes keep the list at 80%
 * of its measured width.
 */
using GARLALIO.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Net.Http;
using GARLALIO.Views.登入頁;

namespace GARLALIO.Views.首頁
{
   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeContent : CollectionView
    {
        /// <summary>
        /// Read once, when the instance is created, so later account changes are not seen by this
        /// view.
        /// </summary>
        public string username = AccountService.Current;
        public HomeContent()
        {
            InitializeComponent();
           
            List<CoursePicture> pictures = new List<CoursePicture>
            {

                new CoursePicture{Source="http://courses.example/sdgs/images/2019_EHA_small.jpg",
            Text = "R.E.A.C.T.:Energy Hero's Adventure-Change for the future",ID=1 },
                new CoursePicture{Source="http://courses.example/sdgs/images/2019_EH_small.jpg",
                Text = "Environment Healing",ID=2 },
                new CoursePicture{Source="http://courses.example/sdgs/images/2019_HTW_small.png",
                Text = "Savor the Hometown Taste Worldwide,Favor the International Immigrants",ID=3 },
                new CoursePicture{Source = "http://courses.example/sdgs/images/2019_TSI_small.jpg",
                Text = "Take action to save insects around us",ID=4 },


            };
            ItemsSource = pictures;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // container MUST have a defined width for this to work
            if (propertyName == nameof(Width))
            {
                // For example, a measured width of 400 requests 320.
                WidthRequest = Width * 0.8;
            }
        }

        /// <summary>
        /// Returns nothing to await, so callers continue at once. No request is made while offline,
        /// and any failure, including a non-success status, ends in an empty catch with nothing
        /// reported.
        /// </summary>
        public async void record(int projectid)
        {
            if (NetWorkService.HasNetwork)
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        
                        // For example, project 3 gives
                        // "{Address}/api/CourseView?username={user}&projectid=3".
                        string address = string.Format(
                    "{0}/api/CourseView?username={1}&projectid={2}",
                    webApi.Address, username, projectid);
                        var response = await httpClient.GetAsync(address);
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
            }
        
    }

        private async void LearnMoreButton_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // A non-numeric ClassId makes int.Parse throw here, before any navigation. The
            // recording call runs alongside the page push. Values other than "1" to "4" are still
            // recorded but open no page.
            record(int.Parse(button.ClassId));
            if (button.ClassId == "1")
                await this.Navigation.PushAsync(new Views.首頁.Energycoursedetail());
            if (button.ClassId == "2")
                await this.Navigation.PushAsync(new Views.首頁.Environmentcoursedetail());
            if (button.ClassId == "3")
                await this.Navigation.PushAsync(new Views.首頁.Savorcoursedetail());
            if (button.ClassId == "4")
                await this.Navigation.PushAsync(new Views.首頁.Takecoursedetail());


        }

        private void test_click(object sender, EventArgs e)
        {

        }
    }

}
