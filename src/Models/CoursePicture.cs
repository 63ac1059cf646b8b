/*
 * Describes one course picture slide with a source, text, numeric id and two chevron strings.
 */
namespace GARLALIO.Models
{
    public class CoursePicture : ViewModelBase
    {
        public string Source { get; set; }
        public string Text { get; set; }
        public int ID { get; set; }
        public string ChevronRight { get; set; }
        public string ChevronLeft { get; set; }


        /// <summary>
        /// Starts true, so a new picture's grid shows until set otherwise; changes go through
        /// SetProperty.
        /// </summary>
        private bool isGridVisible = true;
        public bool IsGridVisible
        {
            get { return isGridVisible; }
            set { SetProperty(ref isGridVisible, value); }
        }
    }
}
