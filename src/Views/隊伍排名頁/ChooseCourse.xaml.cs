/*
 * A popup that lets the user pick a course from labels and passes the choice to whoever subscribes
 * to InformationReady. Tapping a label stores its Text and ClassId and closes the popup. Closing
 * by any route runs OnDisappearing, which copies the stored values into an Information object and
 * raises the event.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System; 
using Xamarin.Forms;
using GARLALIO.Models;

namespace GARLALIO.Views.隊伍排名頁
{
    public partial class ChooseCourse : PopupPage
    {
        public EventHandler<Information> InformationReady;
        public string CourseText { get; set; }
        public string CourseClassId { get; set; }
        /// <summary>
        /// One instance is reused, so every raise of InformationReady passes the same object.
        /// </summary>
        Information info = new Information();

        public ChooseCourse()
        {
            InitializeComponent();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            info.CourseName = CourseText;
            info.CourseId = CourseClassId;
            // This also fires after the close button, so the values are whatever was last stored,
            // or null if nothing was chosen.
            InformationReady?.Invoke(this, info);

        }

        private async void ChooseCourseClose_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        private async void Course1Select(object sender, System.EventArgs e)
        {
            // The cast throws unless the sender is a Label.
            var label = (Label)sender;
            CourseText = label.Text;
            CourseClassId = label.ClassId;
            await Navigation.PopPopupAsync(true);
        }

        private async void Course2Select(object sender, System.EventArgs e)
        {
            var label = (Label)sender;
            CourseText = label.Text; 
            CourseClassId = label.ClassId;
            await Navigation.PopPopupAsync(true);
        }

        private async void Course3Select(object sender, System.EventArgs e)
        {
            var label = (Label)sender;
            CourseText = label.Text;
            CourseClassId = label.ClassId;
            await Navigation.PopPopupAsync(true);
        }

        private async void Course4Select(object sender, System.EventArgs e)
        {
            var label = (Label)sender;
            CourseText = label.Text;
            CourseClassId = label.ClassId;
            await Navigation.PopPopupAsync(true);
        }
    }
}
