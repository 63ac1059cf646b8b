/*
 * Collects one rubric score per question on a Xamarin.Forms page and submits the scores to a web
 * API. The constructor makes a QuestionViewModel the binding context, and OnAppearing runs its
 * load commands. Each checkbox change unchecks the other options of the same question and writes
 * the chosen answer id into the answers list at that question's position. Submitting checks that
 * each question up to the view model's rubric count has a non-zero answer, then sends all seven
 * slots as query parameters in one GET request, closing the page when the server replies
 * "success".
 */
using GARLALIO.Models;
using GARLALIO.預存models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static GARLALIO.Views.登入頁.AccountService;
namespace GARLALIO.Views.作品集頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rubric : ContentPage
    {
        public short RubricProjectID { get; set; }
        public string RubricWeek { get; set; }
        public int Showcaseid { get; set; }
        QuestionViewModel _viewModel;
        /// <summary>
        /// Seven slots indexed by question Id minus 1, where 0 means unanswered; the request always
        /// sends all seven, so slots beyond rubricCount go out as 0.
        /// </summary>
        public List<int> answers = new List<int> { 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Read once from AccountService's Current when the page object is created.
        /// </summary>
        public string username = Current;

        public Rubric(short rubricProjectID, string rubricWeek, int showcaseid)
        {
            InitializeComponent();

            this.RubricProjectID = rubricProjectID;
            this.RubricWeek = rubricWeek;
            this.Showcaseid = showcaseid;
            BindingContext = _viewModel = new QuestionViewModel(RubricProjectID, RubricWeek);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Each command runs only if the view model exposes it; a null command is skipped.
            _viewModel.LoadNext?.Execute(null);
            _viewModel.LoadPre?.Execute(null);
        }

        async void CloseScore_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true for the accept button, "Go away", so only that choice
            // leaves the page, while "Continue" keeps the user scoring.
            bool answer = await DisplayAlert("Alert", "You have not completed the score yet !", "Go away", "Continue");
            if (answer == true)
            {
                await Navigation.PopAsync();
            }
        }

       async void Sumitbutton_Clicked(object sender, EventArgs e)
       {
            if (!NetWorkService.HasNetwork)    //沒網路
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
            else
            {

                // The count comes from the first loaded item; with no data it is 0, success starts
                // false and submission is refused. Example: rubricCount 5 with answers {3,2,0,...}
                // hits the 0 at index 2, breaks, and shows the alert.
                int AnsCount = _viewModel.data.FirstOrDefault()?.rubricCount ?? 0;
                bool success = AnsCount > 0;
                for (int i = 0; i < AnsCount; i++)
                {
                    if (answers[i] == 0)
                    {
                        success = false;
                        break;
                    }

                }
                if (!success)
                {
                    await DisplayAlert("Alert", "You have not completed the score yet !","Continue");
                }
                else
                {
                    try
                    {
                        using (var httpClient = new HttpClient())
                        {
                            var response = await httpClient.GetAsync($"{webApi.Address}/api/ReplyRubric?username={username}&"
                                + $"rubricCount={AnsCount}&rubricWeek={RubricWeek}&rubricAnswer1={answers[0]}&rubricAnswer2={answers[1]}&" +
                                $"rubricAnswer3={answers[2]}&rubricAnswer4={answers[3]}&rubricAnswer5={answers[4]}&rubricAnswer6={answers[5]}&" +
                                $"rubricAnswer7={answers[6]}&rubricProjectID={RubricProjectID}&rubricShowcaseID={Showcaseid}");

                            // A non-success status throws HttpRequestException, which the catch
                            // below turns into the network alert.
                            response.EnsureSuccessStatusCode();
                            // The body is parsed as a JSON string; any result other than "success"
                            // leaves the page open without a message.
                            var result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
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
                        return;
                    }
                    catch (TaskCanceledException)
                    {
                        await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                        return;
                    }
                    catch (Exception)
                    {
                        // Any other failure, such as a body that is not a JSON string, shows the
                        // same network alert.
                        await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                        return;
                    }
                }
            }
        }



        void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var checkbox = (CheckBox)sender;
            // Climbs three parents to the StackLayout holding one row per option of the current
            // question; GetAllCheckBox expects each row to be a StackLayout containing a Grid
            // containing the CheckBox.
            var stacklayout = checkbox.Parent.Parent.Parent as StackLayout;
            var GetCheckboxes = GetAllCheckBox(stacklayout);

            // Handlers are detached first because unchecking siblings would re-enter this method
            // and overwrite the recorded answer with 0.
            if (GetCheckboxes != null)
            {
                //拔掉事件
                GetCheckboxes.ForEach(p => p.CheckedChanged -= CheckBox_CheckedChanged);
                //只有一個能選
                foreach (var item in GetCheckboxes)
                {
                    if (item != checkbox)
                    {
                        item.IsChecked = false;
                    }
                }
                // The option is matched by the checkbox's ClassId, and its Id is parsed as an int.
                // Example: on question Id 3, checking ClassId "4" sets answers[2] to 4, and
                // unchecking it sets answers[2] back to 0.
                var answer = _viewModel.Question.Answers.SingleOrDefault(p => p.Id == checkbox.ClassId);
                //紀錄答案，放答案list裡
                answers[_viewModel.Question.Id - 1] = checkbox.IsChecked ? int.Parse(answer.Id) : 0;
                //加事件
                GetCheckboxes.ForEach(p => p.CheckedChanged += CheckBox_CheckedChanged);
            }
        }

        List<CheckBox> GetAllCheckBox(StackLayout stackLayout)
        {
            if (stackLayout != null)
            {
                var checkboxgroup = new List<CheckBox>();
                //找出每個選項裡的CheckBox
                foreach (var item in stackLayout.Children)
                {
                    // Takes the first Grid in each option row and the first CheckBox inside that
                    // Grid.
                    var checkBox = ((item as StackLayout).Children.FirstOrDefault(p => p is Grid) as Grid).Children.FirstOrDefault(p => p is CheckBox) as CheckBox;
                    checkboxgroup.Add(checkBox);
                }
                return checkboxgroup;
            }
            else
            {
                // A missing parent layout yields null, which the handler treats as nothing to do.
                return null;
            }

        }
    }
}
