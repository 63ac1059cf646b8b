/*
 * Pairs a week label with a topic, both kept as strings.
 */
namespace GARLALIO.Models
{
    public class EnergycourseTaskDetail
    {
        public string Week { get; set; }
        public string Topic { get; set; }
    }
}
