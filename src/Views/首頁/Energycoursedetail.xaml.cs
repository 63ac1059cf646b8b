/*
 * Course detail page with three navigation handlers. Close pops the top page off the navigation
 * stack. The tasks and tools buttons push a new EnergycourseTask or TopicCanvas page on every
 * click.
 */
using System;
using Xamarin.Forms;

namespace GARLALIO.Views.首頁
{
    public partial class Energycoursedetail : ContentPage
    {
        public Energycoursedetail()
        {
            InitializeComponent();
        }

        private async void CloseCourse_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void LearningTasks_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EnergycourseTask());
        }

        private async void LearningTools_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TopicCanvas());
        }
    }
}
