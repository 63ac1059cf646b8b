/*
 * Displays a team ranking list bound to a TeamViewModel and reloads it for the current Courseid
 * each time the page appears, if the network is available. Tapping the course selector reads the
 * tapped label, opens a ChooseCourse popup and handles its InformationReady event, which stores
 * the chosen course, relabels the selector and loads that course's projects. Tapping a team row
 * loads that team's data and expands its detail while collapsing the rest. Courseid is shared
 * state written by the course handlers and read on appearance and on row taps.
 */
using GARLALIO.Models;
using GARLALIO.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.隊伍排名頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RankPage : ContentPage
    {
        public string Coursename { get; set; }
        /// <summary>
        /// Offset added to the popup's course id before it is stored in Courseid.
        /// </summary>
        public int projectAdd = 16;
        public int Courseid = 17;

        /// <summary>
        /// Glyph strings assigned to a row's Chevron, the down one for the expanded row and the
        /// right one for collapsed rows.
        /// </summary>
        public const string ChevronDown = "\uF140";
        public const string ChevronRight = "\uF142";

        TeamViewModel _viewModel;
        public RankPage()
        {
            InitializeComponent();
            _viewModel = new TeamViewModel();
            BindingContext = _viewModel;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            else
            {
                // Uses the Courseid from the last course choice, or the initial value.
                _viewModel.LoadData(Courseid);
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }
        async void ChooseCourse_Clicked(object sender, EventArgs e)
        {
            ChooseCourse choosecourse = new ChooseCourse();
            StackLayout stack = (StackLayout)sender;
            Label CourseChoose = (Label)stack.Children[0];
            Coursename = CourseChoose.Text;
            // An empty ClassId on the tapped label means no course, stored as -1.
            if (CourseChoose.ClassId != "")
            {
                Courseid = Int32.Parse(CourseChoose.ClassId);
            }
            else
            {
                Courseid = -1;
            }
            await Navigation.PushPopupAsync(choosecourse);//跳轉出ChooseCoursePage
            // The handler is attached to this popup instance only after the push completes.
            choosecourse.InformationReady += OnInfoPageInformationReady;
        }
        async void OnInfoPageInformationReady(object sender, Information info)
        {
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            else
            {
                Coursename = info.CourseName;
                if (info.CourseId != null)
                {
                    // For example, a CourseId of "3" becomes 3 + 16 = 19, and a null CourseId
                    // means no course.
                    Courseid = Int32.Parse(info.CourseId) + projectAdd;
                }
                else
                {
                    Courseid = -1;
                }
                if (Courseid == -1)
                {
                    CourseSelectionButton.Text = "Course Selection";
                    CourseSelectionButton.ClassId = "";
                    // With no course, the selector gets its default caption and an empty ClassId,
                    // which a later tap reads back as -1.
                    _viewModel.LoadProject(Courseid, true);
                }
                else
                {
                    CourseSelectionButton.Text = Coursename;
                    CourseSelectionButton.ClassId = Courseid.ToString();
                    // Scrolls the current first team into view before the projects reload, and is
                    // skipped when the list is null or empty.
                    if (_viewModel.TeamRanking != null && _viewModel.TeamRanking.Count() != 0)
                    {
                        Teamranklistview.ScrollTo(_viewModel.TeamRanking[0], ScrollToPosition.MakeVisible, true);
                    }
                    _viewModel.LoadProject(Courseid, false);
                }
            }
        }
        private async void DataButton_Clicked(object sender, EventArgs e)
        {
            if (!NetWorkService.HasNetwork)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            else
            {
                StackLayout stack = (StackLayout)sender;
                // The tapped row's ClassId holds its team id, which is parsed again to find the
                // matching TeamModel.
                var id = stack.ClassId;
                _viewModel.LoadData(Int32.Parse(id), Courseid);
                TeamModel select = _viewModel.TeamRanking.SingleOrDefault(p => p.teamID == Int32.Parse(id));
                Teamranklistview.ScrollTo(select, ScrollToPosition.MakeVisible, false);
                if (select.IsDetailVisible != true)
                {
                    // Collapses every row and resets its chevron before the tapped one is opened,
                    // so at most one detail is shown.
                    _viewModel.TeamRanking.ForEach(p => p.IsDetailVisible = false);
                    _viewModel.TeamRanking.ForEach(p => p.Chevron = ChevronRight);
                    Teamranklistview.HasUnevenRows = false;
                    select.IsDetailVisible = true;
                    select.Chevron = ChevronDown;
                    // false | true yields true, so uneven row heights are on only while the
                    // selected detail is visible.
                    Teamranklistview.HasUnevenRows = Teamranklistview.HasUnevenRows | select.IsDetailVisible;
                }
                else
                {
                    // Tapping a row that is already open collapses it and sets rows back to even
                    // heights.
                    select.IsDetailVisible = false;
                    select.Chevron = ChevronRight;
                    Teamranklistview.HasUnevenRows = false;
                }
            }
        }
    }
}
