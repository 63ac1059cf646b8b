/*
 * Shows a five-level rating page for one showcase, lets the user tick one option and sends the
 * chosen score to a web API. The constructor builds the option records and binds the page to
 * itself so the XAML can list them. Ticking a box unticks the others, which GetAllCheckBox finds
 * by walking the layout tree. Submitting reads the ticked box's ClassId as the score, calls the
 * API, and closes the page when the reply is "success".
 */
using GARLALIO.Models;
using GARLALIO.Views.登入頁;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.作品集頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LikertScale : ContentPage
    {
        private QuestionViewModel _viewModel;
        /// <summary>
        /// Listed from 5 down to 1, and each Id equals its point value.
        /// </summary>
        public List<LikertScaleAnswer> likertScaleAnswer { get; set; }
        /// <summary>
        /// Sent to the API as the showcaseID query parameter.
        /// </summary>
        public int showcaseId { get; set; }
        public List<int> answers = new List<int>() { 0, 0, 0, 0, 0, 0, 0 };
        public string username = AccountService.Current;

        public LikertScale(int showcaseID)
        {
            InitializeComponent();
            likertScaleAnswer = new List<LikertScaleAnswer>()
            {
                new LikertScaleAnswer(){ Id=5,EmotionPicture="http://assets.example/images/better.png",EmotionDescription="Excellent",Points="5 points"},
                new LikertScaleAnswer(){ Id=4,EmotionPicture="http://assets.example/images/good.png",EmotionDescription="Very Good",Points="4 points"},
                new LikertScaleAnswer(){ Id=3,EmotionPicture="http://assets.example/images/normal.png",EmotionDescription="Good",Points="3 points"},
                new LikertScaleAnswer(){ Id=2,EmotionPicture="http://assets.example/images/poor.png",EmotionDescription="Fair",Points="2 points"},
                new LikertScaleAnswer(){ Id=1,EmotionPicture="http://assets.example/images/sad.png",EmotionDescription="Poor",Points="1 points"}
            };
            showcaseId = showcaseID;
            // Binding to the page itself lets the XAML reach likertScaleAnswer.
            BindingContext = this;
        }

        void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
            // Climbs three parents from the box to the layout holding every option row, so this
            // depends on the XAML nesting.
            StackLayout stackLayout = checkbox.Parent.Parent.Parent as StackLayout;
            var checkboxs = GetAllCheckBox(stackLayout);
            if (checkboxs != null)
            {
                checkboxs.ForEach(p => { p.CheckedChanged -= CheckBox_CheckedChanged; });
                foreach (CheckBox item in checkboxs)
                {
                    if (item != checkbox)
                    {
                        item.IsChecked = false;
                    }
                }
                checkboxs.ForEach(p => { p.CheckedChanged += CheckBox_CheckedChanged; });
            }
        }
        List<CheckBox> GetAllCheckBox(StackLayout stackLayout)
        {
            if (stackLayout != null)
            {
                List<CheckBox> checkboxs = new List<CheckBox>();
                // Each child must be a StackLayout holding a Grid that holds a CheckBox, or the
                // cast throws; the result keeps the children's order.
                foreach (StackLayout _stackLayout in stackLayout.Children)
                {
                    CheckBox checkBox = (_stackLayout.Children.FirstOrDefault(p => p is Grid) as Grid).Children.FirstOrDefault(p => p is CheckBox) as CheckBox;
                    checkboxs.Add(checkBox);
                }
                return checkboxs;
            }
            return null;
        }

        private async void CloseScore_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true for the accept button "Go away", so only that choice
            // leaves the page.
            if (await DisplayAlert("Alert", "You have not completed the score yet !", "Go away", "Continue"))
            {
                await Navigation.PopAsync();
            }
        }

        private async void Sumitbutton_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork == false)
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                return;
            }
            // The unticking handler keeps at most one box ticked, so this yields that box, or null
            // when none is ticked.
            CheckBox checkbox = GetAllCheckBox(stackLayout).SingleOrDefault(p => p.IsChecked);
            if (checkbox != null)
            {
                // The score comes from the box's ClassId, set in the XAML.
                string classId = checkbox.ClassId;
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        // A null username is sent as an empty, escaped value.
                        HttpResponseMessage responseMessage = await httpClient.GetAsync($"{webApi.Address}/api/FiveStar?username={Uri.EscapeDataString(username ?? "")}&showcaseID={showcaseId}&score={classId}");
                        // A non-success status throws HttpRequestException and is caught below.
                        responseMessage.EnsureSuccessStatusCode();
                        var resultJson = await responseMessage.Content.ReadAsStringAsync();
                        // The body is read as a JSON string. Any reply other than "success" leaves
                        // the page open with no message.
                        var result = JsonConvert.DeserializeObject<string>(resultJson);
                        if (result == "success")
                        {
                            await DisplayAlert("Submission Received!", "Thank you for your invaluable feedback!", "OK");
                            await Navigation.PopAsync();
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
                catch (TaskCanceledException)
                {
                    await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
                catch (Exception)
                {
                    // Any other failure, such as unreadable JSON, shows the same network alert.
                    await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                }
            }
            else
            {
                // Reached when no option is ticked, and the page stays open.
                await DisplayAlert("Alert", "You have not completed the score yet !", "Continue");
            }
        }
    }
}
