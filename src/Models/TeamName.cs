/*
 * Holds one team's numeric ID and name as plain settable properties.
 */
namespace GARLALIO.Models
{
    public class TeamName
    {
        public int teamID { get; set; }
        public string teamName { get; set; }
    }
}
