/*
 * Holds one bindable flag, IsClearVisible, whose setter raises PropertyChanged through
 * ViewModelBase only when the value actually changes.
 */
using GARLALIO.Models;

namespace GARLALIO.CustomControls
{
    public class ClearStacklayoutViewModel : ViewModelBase
    {
        private bool isClearVisible;
        public bool IsClearVisible
        {
            get { return isClearVisible; }
            set { SetProperty(ref isClearVisible, value); }
        }
    }
}
