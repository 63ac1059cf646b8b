/*
 * Holds one team row with ranking, name, leader, text and title, all as strings; only detail
 * visibility and chevron go through SetProperty.
 */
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
        /// <summary>
        /// These five figures are strings, so any sorting or arithmetic on them needs parsing
        /// first.
        /// </summary>
        public string FrequencyofLogin { get; set; }
        public string FeedbackonArtifact { get; set; }
        public string FeedbackReceived { get; set; }
        public string MessageinForum { get; set; }
        public string MailReceived { get; set; }




        /// <summary>
        /// Defaults to false, so a new row's details start hidden.
        /// </summary>
        private bool isDetailVisible ;
        public bool IsDetailVisible
        {
            get { return isDetailVisible; }
            set { SetProperty(ref isDetailVisible, value); }

        }

        private string chevron;
        public string Chevron
        {
            get { return chevron; }
            set { SetProperty(ref chevron, value); }
        }
        
    }
}
