/*
 * Plain pair of an integer option id and an option name.
 */
namespace GARLALIO.Models
{
    public class option
    {
        public int optionID
        {
            get;
            set;
        }
        public string optionName
        {
            get;
            set;
        }


    }
}
