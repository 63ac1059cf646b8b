/*
 * Xamarin.Forms page that shows a fixed nine-week list of course topics and closes itself by
 * returning to the previous page.
 */
using GARLALIO.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvironmentcourseTask : ContentPage
    {
        public EnvironmentcourseTask()
        {
            InitializeComponent();

            // Topics are hard-coded here, and Week is held as text, so the list shows in the order
            // written, not by numeric week.
            var TaskList = new List<EnergycourseTaskDetail>()
            {
                new EnergycourseTaskDetail(){Week = "1",Topic = "Team Introductions"},
                new EnergycourseTaskDetail(){Week = "2",Topic = "Climate Change and the Damaging Effects"},
                new EnergycourseTaskDetail(){Week = "3",Topic = "Discover for Yourself"},
                new EnergycourseTaskDetail(){Week = "4",Topic = "To the Drawing Board"},
                new EnergycourseTaskDetail(){Week = "5",Topic = "Video Conference: Feedback"},
                new EnergycourseTaskDetail(){Week = "6",Topic = "Prepare & Gather Materials"},
                new EnergycourseTaskDetail(){Week = "7",Topic = "Build it!"},
                new EnergycourseTaskDetail(){Week = "8",Topic = "Tell the World"},
                new EnergycourseTaskDetail(){Week = "9",Topic = "Final Video (DST about your project)"}

            };
            // CourseTask is created by InitializeComponent, so this must come after it; a plain
            // List raises no change events, so later edits won't refresh the view.
            CourseTask.ItemsSource = TaskList;

        }

        /// <summary>
        /// Pops the top page off the navigation stack, so it expects this page to have been pushed
        /// there.
        /// </summary>
        private async void CloseLearningTask_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
