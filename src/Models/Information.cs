/*
 * Holds a course name, a course id and a button id; ToString joins them with "/" and writes "???"
 * for any null or blank part.
 */
namespace GARLALIO.Models
{
    public class Information
    {
        public string CourseName { get; set; }
        public string CourseId { get; set; }
        public string IndividualDetailButtonID { get; set; }
        public override string ToString()
        {
            return string.Format("{0}/ {1} / {2} ", string.IsNullOrWhiteSpace(CourseName) ? "???" : CourseName, string.IsNullOrWhiteSpace(CourseId) ? "???" : CourseId, string.IsNullOrWhiteSpace(IndividualDetailButtonID) ? "???" : IndividualDetailButtonID);
        }

    }
}
