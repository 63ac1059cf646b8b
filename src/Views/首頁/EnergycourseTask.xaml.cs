/*
 * Shows a fixed nine-week course schedule in a list and lets the user leave the page. The
 * constructor builds the rows in memory and binds them to the XAML list. The close handler pops
 * this page off the navigation stack that pushed it.
 */
using System;
using System.Collections.Generic;
using GARLALIO.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergycourseTask : ContentPage
    {
        public EnergycourseTask()
        {
            // Must run first, because it creates CourseTask from the XAML, and that field is null
            // before this call.
            InitializeComponent();

            var tool = new List<EnergycourseTaskDetail>()
            {
                new EnergycourseTaskDetail()
                {
                    // Week is held as text, so the rows appear in the order they are listed here,
                    // not sorted by number.
                    Week = "1",
                    Topic = "Introduce your Energy Hero Team"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "2",
                    Topic = "Start the Energy Adventure"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "3",
                    Topic = "Energy Detective Agency"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "4",
                    Topic = "Energy Hero's Poewr Up Plan"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "5",
                    Topic = "Energy Hero's Design"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "6",
                    Topic = "Make Your Design Real : GoPro"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "7",
                    Topic = "Peer Evaluation and Discussion"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "8",
                    Topic = "Curriculum Fair Wow the Crowd"
                },
                new EnergycourseTaskDetail()
                {
                    Week = "9",
                    Topic = "Vedio Conferencing"
                },
            };
            // A plain List raises no change notifications, so later edits to it would not reach
            // the view.
            CourseTask.ItemsSource = tool;
        }

        private async void CloseLearningTask_Clicked(object sender, EventArgs e)
        {
            // Returns to the page that pushed this one; TopicCanvas does so on every row tap.
            await Navigation.PopAsync();
        }
    }
}
