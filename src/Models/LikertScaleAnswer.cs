/*
 * Plain record for one Likert scale choice: id, picture, description and points as text.
 */
namespace GARLALIO.Models
{
    public class LikertScaleAnswer
    {
        
        public int Id { get; set; }
        public string EmotionPicture { get; set; }
        public string EmotionDescription { get; set; }
        public string Points { get; set; }

    }
}
