/*
 * Shows a fixed nine-week course schedule in a list, filled from code once the page's XAML has
 * loaded, and lets a button handler take the page off the navigation stack.
 */
using GARLALIO.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavorcourseTask : ContentPage
    {
        public SavorcourseTask()
        {
            // Must run before CourseTask is used below, since it builds the controls declared in
            // the XAML.
            InitializeComponent();
            // Week holds text rather than a number, so the list shows entries in exactly this
            // written order, one per week from 1 to 9.
            List<EnergycourseTaskDetail> CourseTaskList = new List<EnergycourseTaskDetail>()
            {
                new EnergycourseTaskDetail(){Week= "1",Topic="Ice-breaking"},
                new EnergycourseTaskDetail(){Week= "2",Topic="Meeting Foreign Faces in Our Community"},
                new EnergycourseTaskDetail(){Week= "3",Topic="Investigating International Exotic Foods"},
                new EnergycourseTaskDetail(){Week= "4",Topic="Interviewing Foreign Faces and their Eating Habits"},
                new EnergycourseTaskDetail(){Week= "5",Topic="Stories about Foreign Faces and their Hometown Flavors"},
                new EnergycourseTaskDetail(){Week= "6",Topic="Creating a Hometown Recipe for International Immigrants"},
                new EnergycourseTaskDetail(){Week= "7",Topic="Promoting the Recipe in the International Food Fair"},
                new EnergycourseTaskDetail(){Week= "8",Topic="International Food Fair"},
                new EnergycourseTaskDetail(){Week= "9",Topic="Digital Storytelling"},
            };
            // A plain List sends no change notices, so the list shows items as they are now and
            // later edits to CourseTaskList would not appear.
            CourseTask.ItemsSource = CourseTaskList;

        }
        //返回上一頁
        async void CloseLearningTask_Clicked(object sender, EventArgs e)
        {
            // Removes this page from the navigation stack.
            await Navigation.PopAsync();
        }

    }
}
