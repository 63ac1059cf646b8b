/*
 * Shows a fixed ten-week course schedule in the XAML-defined CourseTask view and closes the page
 * on request. The constructor loads the XAML first, then builds the schedule rows in code and
 * binds them. The close handler removes the page from the navigation stack.
 */
using GARLALIO.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakecourseTask : ContentPage
    {
        public TakecourseTask()
        {
            // This must run before the ItemsSource assignment below, because it creates the named
            // element CourseTask, which is null until then.
            InitializeComponent();

            // Rows appear in insertion order, so Week "1" comes first; Week is a string, so the
            // order depends on how the list is built, not on sorting.
            var task = new List<EnergycourseTaskDetail>
            {
                new EnergycourseTaskDetail
                {
                    Week="1",
                    Topic="Team Introduction"
                },
                new EnergycourseTaskDetail
                {
                    Week="2",
                    Topic="Get to know SDG goal 11",
                },
                new EnergycourseTaskDetail
                {
                    Week="3",
                    Topic="Biodiversity",
                },
                new EnergycourseTaskDetail
                {
                    Week="4",
                    Topic="Restoration Mission",
                },
                new EnergycourseTaskDetail
                {
                    Week="5",
                    Topic="Insect restoration plan design",
                },
                new EnergycourseTaskDetail
                {
                    Week="6",
                    Topic="Biomimicry design prototype",
                },
                new EnergycourseTaskDetail
                {
                    Week="7",
                    Topic="Biomimicry prototype implementing and experiment",
                },
                new EnergycourseTaskDetail
                {
                    Week="8",
                    Topic="Biomimicry Community Fair",
                },
                new EnergycourseTaskDetail
                {
                    Week="9",
                    Topic="Digital Storytelling (DST) about the Project",
                },
                new EnergycourseTaskDetail
                {
                    Week="10",
                    Topic="Video conference",
                },
            };
            // A plain List raises no change notifications, so items added after this assignment
            // would not appear.
            CourseTask.ItemsSource = task;
        }

        /// <summary>
        /// Wired to a Clicked event in XAML, hence the event-handler signature with async void.
        /// </summary>
        async void CloseLearningTask_Clicked(System.Object sender, System.EventArgs e)
        {
            // Returns to the page beneath this one on the navigation stack.
            await Navigation.PopAsync();
        }
    }
}
