/*
 * Plays a video from the given Uri with the homework name as its title. The page is its own
 * binding context, so the XAML can bind to Url. It sends a "FullSensor" message when it appears
 * and "ToPortrait" when it leaves. In landscape it hides the stack layout and lets the video fill
 * the page.
 */
using Octane.Xamarin.Forms.VideoPlayer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.作品集頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPlay : ContentPage
    {
        public Uri Url { get; set; }
        public VideoPlay(Uri url,string homeworkname)
        {
            InitializeComponent();
            Url = url;
            BindingContext = this;
            title.Text = homeworkname;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "FullSensor");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Xamarin.Forms.MessagingCenter.Send(this, "ToPortrait");//通知訊息
        }

        /// <summary>
        /// For example, 800 by 400 counts as landscape and hides the stack layout, while 400 by 800
        /// shows it and centres the video.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (height < width)
            {
                video.VerticalOptions = LayoutOptions.FillAndExpand;
                stacklayout.IsVisible = false;
            }
            else
            {
                video.VerticalOptions = LayoutOptions.CenterAndExpand;
                stacklayout.IsVisible = true;
            }
        }

        //關閉留言頁
        private async void CloseComment_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
