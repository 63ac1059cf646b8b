/*
 * Shows the signed-in user's login statistics as a line chart on a Xamarin.Forms page, with year,
 * month and week views, a switch between two series, a member search, and member detail popups. On
 * appearing and on each period button, the page asks the view model to load data for the current
 * user and a one-letter period flag. It then rebuilds two parallel ChartEntry lists from the
 * returned LoginStay items, labelling each point with that period's label helper. The text of
 * TimeText is the shared state that decides which list the chart shows after a reload, and the
 * toggle handler flips it. Most handlers first check NetWorkService.HasNetwork and stop with an
 * alert when it is false.
 */
using Acr.UserDialogs;
using GARLALIO.Models;
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARLALIO.Views.登入頁;
using GARLALIO.Views.搜尋頁;

namespace GARLALIO.Views.個人排名頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndividualRankingPage : ContentPage
    {
        /// <summary>
        /// Cached page width. It stays 0 until the Width property change arrives, so any width
        /// request made before then is 0.
        /// </summary>
        public double width;
        private IndividualRankingSearch _viewModel;

        /// <summary>
        /// Assigns new lists instead of clearing the old ones, so a chart built earlier keeps its
        /// own entry list until chartView.Chart is reassigned.
        /// </summary>
        public void ChartClear()
        {
            Time = new List<ChartEntry>();
            Frequency = new List<ChartEntry>();
        }
        /// <summary>
        /// Time is filled from loginCounter and Frequency from loginDurationTotal, one entry each
        /// per LoginStay item, so the two lists always have equal length and matching labels.
        /// </summary>
        List<ChartEntry> Time = new List<ChartEntry>();
        List<ChartEntry> Frequency = new List<ChartEntry>();
        /// <summary>
        /// Read once when the page is constructed, so this page instance keeps the same username
        /// afterwards.
        /// </summary>
        public string username = AccountService.Current;
        /// <summary>
        /// Period code sent to the view model: "y" for year, "m" for month and "w" for week.
        /// </summary>
        public string flag = "y";

        /// <summary>
        /// Indexed by month number minus one, so months 1 to 12 map to indexes 0 to 11. Any other
        /// month number throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> monthName = new List<string>()
        {
            "Jan.",
            "Feb.",
            "Mar.",
            "Apr.",
            "May",
            "Jun.",
            "Jul.",
            "Aug.",
            "Sep.",
            "Oct",
            "Nov.",
            "Dec."
        };
        public IndividualRankingPage()
        {
            InitializeComponent();
            YearButton.Clicked += YearButton_Clicked;
            MonthButton.Clicked += MonthButton_Clicked;
            WeekButton.Clicked += WeekButton_Clicked;
            // The same view model instance serves the XAML bindings and every handler below.
            BindingContext = _viewModel = new IndividualRankingSearch();


        }
        /// <summary>
        /// Runs each time the page is shown and always returns to the year view. It uses LoadData
        /// rather than update and re-highlights the Year button.
        /// </summary>
        protected async override void OnAppearing()
        {

            base.OnAppearing();
            if (NetWorkService.HasNetwork == false) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            flag = "y";
            await _viewModel.LoadData(username, flag);

            YearButton.TextColor = Color.Black;
            MonthButton.TextColor = Color.White;
            WeekButton.TextColor = Color.White;
            ChartClear();
            var log = _viewModel.LoginStay;
            // If LoginStay is null here, both lists stay empty and the chart is drawn with no
            // points.
            if (log != null)
            {
                foreach (var item in log)
                {
                    // A date whose second dash-separated part is "03" gets the label "Mar."
                    // through monthchange.
                    Time.Add(new ChartEntry(item.loginCounter) { Label = monthchange(item.loginDateCalendar), ValueLabel = item.loginCounter.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });
                    Frequency.Add(new ChartEntry(item.loginDurationTotal) { Label = monthchange(item.loginDateCalendar), ValueLabel = item.loginDurationTotal.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });
                }
            }
            chartView.Chart = new LineChart
            {
                LineMode = LineMode.Straight,
                LabelOrientation = Orientation.Horizontal,
                ValueLabelOrientation = Orientation.Horizontal,
                LabelColor = SKColor.Parse("#ffffff"),
                BackgroundColor = SKColors.Transparent,
                LabelTextSize = 25,
                LineAreaAlpha = 0,
                Entries = getTime(),
            };

            // Setting TimeText to "Time" matches the Time entries just charted, so the next toggle
            // switches to Frequency.
            Device.BeginInvokeOnMainThread(() =>
            {
                TimeText.Text = "Time";
                chartView.WidthRequest = width * 0.9;
            });
        }
        /// <summary>
        /// Width gets its real value only after layout, so the cached width and the chart size are
        /// refreshed here. This resets the chart to 90% of the page width even while the month
        /// view's wider chart is shown.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Width))
            {
                width = Width;
                chartView.WidthRequest = width * 0.9;
            }
        }
        /// <summary>
        /// Opens the Shell flyout menu.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e) => Shell.Current.FlyoutIsPresented = true;

        private async void Search_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork == false) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            searchEntry.Unfocus();
            string user = searchEntry.Text;
            // An empty or null keyword and one shorter than 3 characters get the same alert. For
            // example, "ab" is rejected and "abc" passes.
            if (string.IsNullOrEmpty(user))
            {
                await DisplayAlert("Alert", "Keyword must be at least 3 characters", "OK");
                return;
            }
            else if (user.Length < 3)
            {
                await DisplayAlert("Alert", "Keyword must be at least 3 characters", "OK");
                return;
            }

            await _viewModel.SearchDetail(user);
            // Shows the action sheet held in the view model's Arc after SearchDetail has filled
            // it. The entry is cleared only after the sheet is requested.
            UserDialogs.Instance.ActionSheet((_viewModel.Arc));
            searchEntry.Text = null;
        }
        private async void ChangeText_Clicked(System.Object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork == false) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            // The label text is the toggle state. The chart is rebuilt from the lists already in
            // memory, with no new fetch, and the view model is told which series is active through
            // change.
            if (TimeText.Text == "Time")
            {
                _viewModel.change(false);
                TimeText.Text = "Frequency";
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    BackgroundColor = SKColors.Transparent,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Frequency,
                };
            }
            else
            {
                _viewModel.change(true);
                TimeText.Text = "Time";
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    BackgroundColor = SKColors.Transparent,
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Time,
                };
            }
        }
        /// <summary>
        /// Reloads year data with flag "y", labels points by month name, and sizes the chart to 90%
        /// of the page width.
        /// </summary>
        private async void YearButton_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork == false) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            chartView.WidthRequest = width * 0.9;

            ChartClear();
            YearButton.TextColor = Color.Black;
            MonthButton.TextColor = Color.White;
            WeekButton.TextColor = Color.White;
            flag = "y";
            await _viewModel.update(username, flag);
            // Unlike OnAppearing, this loop has no null check on LoginStay.
            foreach (var item in _viewModel.LoginStay)
            {
                Time.Add(new ChartEntry(item.loginCounter) { Label = YearLabel(item.loginDateCalendar), ValueLabel = item.loginCounter.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });
                Frequency.Add(new ChartEntry(item.loginDurationTotal) { Label = YearLabel(item.loginDateCalendar), ValueLabel = item.loginDurationTotal.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });


            }
            // Keeps whichever series the user last chose with the toggle, so switching period does
            // not reset it to Time.
            if (TimeText.Text == "Time")
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    LabelTextSize = 25,
                    BackgroundColor = SKColors.Transparent,
                    LineAreaAlpha = 0,
                    Entries = Time,
                };
            }

            else
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    BackgroundColor = SKColors.Transparent,
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Frequency,
                };
            }

        }

        /// <summary>
        /// Reloads month data with flag "m" and makes the chart three times the page width. For
        /// example, a 400-wide page gives a 1200 width request.
        /// </summary>
        private async void MonthButton_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork == false) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            chartView.WidthRequest = width * 3;
            ChartClear();
            YearButton.TextColor = Color.White;
            MonthButton.TextColor = Color.Black;
            WeekButton.TextColor = Color.White;
            flag = "m";
            await _viewModel.update(username, flag);
            foreach (var item in _viewModel.LoginStay)
            {
                // Month points are labelled "MM/DD" from the date's second and third parts, not by
                // month name.
                Time.Add(new ChartEntry(item.loginCounter) { Label = MonthLabel(item.loginDateCalendar), ValueLabel = item.loginCounter.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });
                Frequency.Add(new ChartEntry(item.loginDurationTotal) { Label = MonthLabel(item.loginDateCalendar), ValueLabel = item.loginDurationTotal.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });

            }
            if (TimeText.Text == "Time")
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    BackgroundColor = SKColors.Transparent,
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Time,
                };
            }

            else
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    LabelTextSize = 25,
                    BackgroundColor = SKColors.Transparent,
                    LineAreaAlpha = 0,
                    Entries = Frequency,
                };
            }
        }

        /// <summary>
        /// Reloads week data with flag "w", with the same 90% width as the year view and "MM/DD"
        /// labels.
        /// </summary>
        private async void WeekButton_Clicked(object sender, EventArgs e)
        {
            if (!NetWorkService.HasNetwork) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); return; }
            chartView.WidthRequest = width * 0.9;
            ChartClear();
            YearButton.TextColor = Color.White;
            MonthButton.TextColor = Color.White;
            WeekButton.TextColor = Color.Black;
            flag = "w";
            await _viewModel.update(username, flag);
            foreach (var item in _viewModel.LoginStay)
            {
                Time.Add(new ChartEntry(item.loginCounter) { Label = WeekLabel(item.loginDateCalendar), ValueLabel = item.loginCounter.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });
                Frequency.Add(new ChartEntry(item.loginDurationTotal) { Label = WeekLabel(item.loginDateCalendar), ValueLabel = item.loginDurationTotal.ToString(), Color = SKColor.Parse("#ffffff"), TextColor = SKColor.Parse("#ffffff") });

            }
            if (TimeText.Text == "Time")
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    BackgroundColor = SKColors.Transparent,
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Time,
                };
            }

            else
            {
                chartView.Chart = new LineChart
                {
                    LineMode = LineMode.Straight,
                    LabelOrientation = Orientation.Horizontal,
                    ValueLabelOrientation = Orientation.Horizontal,
                    LabelColor = SKColor.Parse("#ffffff"),
                    BackgroundColor = SKColors.Transparent,
                    LabelTextSize = 25,
                    LineAreaAlpha = 0,
                    Entries = Frequency,
                };
            }
        }
        /// <summary>
        /// Disables the tapped grid until the popup has been pushed, so repeated taps cannot open
        /// several popups. The grid's ClassId carries the member name.
        /// </summary>
        private async void RankingDetail_Clicked(object sender, EventArgs e)
        {
            var grid = (Grid)sender;
            grid.IsEnabled = false;
            string odername = grid.ClassId;
            // The grid is re-enabled on this early return as well, or it would stay disabled.
            if (!NetWorkService.HasNetwork) { await DisplayAlert("Alert", "Unable to connect to the network", "OK"); grid.IsEnabled = true; return; }

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // The response body is not read. Only the status is checked, and
                    // EnsureSuccessStatusCode throws on a non-success code, which the catch blocks
                    // below absorb.
                    var response = await httpClient.GetAsync(webApi.Address + "/api/Individual_InformationView?username=" + username + "&odername=" + odername);
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (HttpRequestException) // Connection problem
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
            }
            // The popup opens whether the request above succeeded, failed or threw.
            await Navigation.PushPopupAsync(new 搜尋頁.SearchMemberPopupPage(odername));

            grid.IsEnabled = true;
        }

        /// <summary>
        /// Returns the Time list itself rather than a copy, so later Add calls to Time show up in
        /// any chart holding it.
        /// </summary>
        public List<ChartEntry> getTime()
        {
            return Time;
        }
        /// <summary>
        /// Splits the date on '-' and treats the second part as the month number. For example, a
        /// middle part "07" parses to 7, giving index 6 and the label "Jul.". A date with fewer
        /// than two parts throws IndexOutOfRangeException, and a non-numeric part throws
        /// FormatException.
        /// </summary>
        private string monthchange(string date)
        {
            string[] date1 = date.Split('-');
            return monthName[int.Parse(date1[1]) - 1];
        }
        /// <summary>
        /// Gives the same result as monthchange for any input.
        /// </summary>
        private string YearLabel(string date)
        {
            string[] date1 = date.Split('-');
            return monthName[int.Parse(date1[1]) - 1];
        }
        /// <summary>
        /// Joins the second and third dash-separated parts with "/". For example, the parts "07"
        /// and "21" give "07/21". The date needs at least three parts.
        /// </summary>
        internal static string MonthLabel(string date)
        {
            string[] date1 = date.Split('-');
            return date1[1] + "/" + date1[2];
        }
        /// <summary>
        /// Builds the same "MM/DD" label as MonthLabel, from the second and third dash-separated
        /// parts.
        /// </summary>
        internal static string WeekLabel(string date)
        {
            string[] date1 = date.Split('-');
            return date1[1] + "/" + date1[2];
        }
        /// <summary>
        /// Opens the member popup straight from the layout's ClassId, with no network check and no
        /// request. The layout stays disabled while the popup is being pushed.
        /// </summary>
        private async void FirstRankingDetail_Clicked(object sender, EventArgs e)
        {
            var flexlayout = (FlexLayout)sender;
            flexlayout.IsEnabled = false;
            var id = flexlayout.ClassId;

            await Navigation.PushPopupAsync(new 搜尋頁.SearchMemberPopupPage(id));
            flexlayout.IsEnabled = true;


        }
    }
}
