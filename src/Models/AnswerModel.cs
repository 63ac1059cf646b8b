/*
 * Holds one answer choice with image, text, emotion, grade and id; only the selection flag goes
 * through the base class's SetProperty.
 */
namespace GARLALIO.Models
{
    public class AnswerModel: ViewModelBase
    {
        public string ImageUrl { get; set; }
        public string Context { get; set; }

        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set { SetProperty(ref selected, value); }
        }

        public string Emotion { get; set; }
        public string Grade { get; set; }
        public string Id { get; set; }
    }
}
