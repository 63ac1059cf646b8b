/*
 * Course detail page. The close handler pops the top page of the navigation stack, and the tasks
 * handler pushes a new EnvironmentcourseTask page on every click.
 */
using System;
using Xamarin.Forms;

namespace GARLALIO.Views.首頁
{
    public partial class Environmentcoursedetail : ContentPage
    {
        public Environmentcoursedetail()
        {
            InitializeComponent();
        }

        private async void CloseCourse_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void LearningTasks_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EnvironmentcourseTask());
        }
    }
}
