/*
 * Holds a single flag, IsListViewVisible, whose setter goes through SetProperty from
 * ViewModelBase.
 */
namespace GARLALIO.Models
{
    public class ListViewVisible : ViewModelBase
    {
        public bool IsListViewVisible
        {
            get => isListViewVisible;
            set => this.SetProperty(ref this.isListViewVisible, value);
        }
        private bool isListViewVisible;
    }
}
