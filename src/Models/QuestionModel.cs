/*
 * One question with an id, a title and a topic plus its answers; only Answers goes through
 * SetProperty, while the others are plain auto-properties.
 */
using System.Collections.Generic;

namespace GARLALIO.Models
{
    public class QuestionModel : ViewModelBase
    {
        public int Id
        {
            get;set;
        }
        public string Title
        {
            get;set;
        }

        public string Topic
        {
            get;set;
        }

        public List<AnswerModel> Answers
        {
            get => answers;
            set => this.SetProperty(ref this.answers, value);
        }
        private List<AnswerModel> answers;
    }
}
