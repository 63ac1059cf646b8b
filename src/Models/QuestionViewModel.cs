/*
 * Builds a quiz from one week's rubric for a project. The constructor fetches the rows from the
 * web API and turns each row into a question numbered from 1 with its non-empty options. The
 * LoadNext and LoadPre commands then move the bindable Question through that list by index.
 */
using GARLALIO.預存models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARLALIO.Models
{
    public class QuestionViewModel : ViewModelBase
    {
        public List<RubricData> data { get; set; } = new List<RubricData>();
        private List<QuestionModel> questions;

        private QuestionModel question;
        public QuestionModel Question
        {
            get { return question; }
            set { SetProperty(ref question, value); }
        }

        public int Totalquestion => questions.Count;

        public ICommand LoadNext { get; }
        public ICommand LoadPre { get; }

        public QuestionViewModel(short projectId, string week)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    //取得該週評量題目，一列一題
                    var response = httpClient.GetAsync($"{webApi.Address}/api/Rubric?rubricProjectID={projectId}&rubricWeek={week}").Result;
                    response.EnsureSuccessStatusCode();
                    // A failed request, a non-success status or unreadable JSON all reach the
                    // alert before data is assigned, so data stays an empty list and no questions
                    // are built.
                    data = JsonConvert.DeserializeObject<IEnumerable<RubricData>>(response.Content.ReadAsStringAsync().Result).ToList();
                }
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Alert", "Unable to connect to the network", "OK"));
            }
            // Option ids come from their position before empty options are dropped, so filled
            // options 1, 2 and 4 keep the ids "1", "2" and "4".
            questions = data.Select((p, i) => new QuestionModel
            {
                Id = i + 1,
                Title = p.rubricOptionContent,
                Topic = p.rubricTopic,
                Answers = new[] { p.rubricOption1, p.rubricOption2, p.rubricOption3, p.rubricOption4, p.rubricOption5, p.rubricOption6, p.rubricOption7 }
                    .Select((o, j) => new AnswerModel { Id = (j + 1).ToString(), Context = o })
                    .Where(a => !string.IsNullOrEmpty(a.Context)).ToList()
            }).ToList();
            //參數為目前題號，沒有題號時顯示第一題
            LoadNext = new Command(id => Show((id as int?) ?? 0));
            // The parameter is the current 1-based Id. From question 3, Next shows index 3
            // (question 4) and Pre shows index 1 (question 2). A parameter that is not an int,
            // including a string such as "3", counts as missing, so both commands show the first
            // question.
            LoadPre = new Command(id => Show(((id as int?) ?? 2) - 2));
        }

        void Show(int index)
        {
            // Out-of-range indexes are ignored, so Next on the last question or Pre on the first
            // leaves Question unchanged.
            if (index >= 0 && index < questions.Count)
            {
                Question = questions[index];
            }
        }
    }
}
