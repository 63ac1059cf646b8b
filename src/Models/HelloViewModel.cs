/*
 * Wraps a list of team rows; replacing the whole list goes through SetProperty, but adding items
 * to it does not.
 */
using System.Collections.Generic;

namespace GARLALIO.Models
{
    public class HelloViewModel : ViewModelBase
    {
        private List<HelloModel> data;
        public List<HelloModel> Data
        {
            get { return data; }
            set { SetProperty(ref data, value); }
        }
    }
}
