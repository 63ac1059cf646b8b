/*
 * Plain settable holder for a team's name, its captain, and its view, star, comment and star-score
 * totals.
 */
namespace GARLALIO.Models
{
    public class TeamData
    {
        public string teamName { get; set; }
        public string teamCaptain { get; set; }
        public int TotalView { get; set; }
        public int TotalStar { get; set; }
        public int TotalComment { get; set; }
        public int starScore { get; set; }
    }
}
