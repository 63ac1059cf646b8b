namespace GARLALIO.Models
{
    public class HelloModel : ViewModelBase
    {

        public string Id { get; set; }
        public string Ranking { get; set; }
        public string TeamName { get; set; }
        public string Leader { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string FrequencyofLogin { get; set; }
        public string FeedbackonArtifact { get; set; }
        public string FeedbackReceived { get; set; }
        public string MessageinForum { get; set; }
        public string MailReceived { get; set; }




        private bool isHelloVisible ;
        public bool IsHelloVisible
        {
            get { return isHelloVisible; }
            set { SetProperty(ref isHelloVisible, value); }

        }

        private string text1;
        public string Text1
        {
            get { return text1; }
            set { SetProperty(ref text1, value); }
        }
        
    }
}
