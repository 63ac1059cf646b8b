/*
 * Profile picture entry with an address and an id; Color starts as "Gray" and is the only property
 * set through SetProperty.
 */
namespace GARLALIO.Models
{
    public class ProfilePictureClass : ViewModelBase
    {
        private string color = "Gray";
        public string PictureAddress
        {
            get;set;
        }
        public int Id
        {
            get;set;
        }
        public string Color
        {
            get => color;
            set => this.SetProperty(ref color, value);
        }
    }
}
