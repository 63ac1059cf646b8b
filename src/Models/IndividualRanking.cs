/*
 * Holds one person's ranking entry: username, full name, an integer time and a rank.
 */
namespace GARLALIO.Models
{
    public class IndividualRanking
    {
        /// <summary>
        /// As the only constructor, it requires all four values; each argument goes to its
        /// same-named property.
        /// </summary>
        public IndividualRanking(string username,string fullname,int time,int ranking)
        {
            this.username = username;
            this.time = time;
            this.fullname = fullname;
            this.ranking = ranking;
        }
        public int ranking { get; set; }
        public string username { get; set; }
        public int time { get; set; }
        public string fullname { get; set; }
    }
}
