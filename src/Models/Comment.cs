/*
 * Plain holder for one comment: username, text, time string and two integer fields.
 */
namespace GARLALIO.Models
{
    public class Comment
    {
        public string username { get; set; }
        public string comment { get; set; }
        public string time { get; set; }
        public int number { get; set; }
        public int reply { get; set; }
    }
}
