/*
 * Plain data holder for a user's profile: account fields, names, school and location, team and
 * project, and a photo address.
 */
namespace GARLALIO.預存models
{
    public class UserDetail
    {
        public string username { get; set; }

        public string password { get; set; }

        public string firstname { get; set; }

        public string lastname { get; set; }

        public string email { get; set; }

        public string statusname { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays null rather than 0; check HasValue before use.
        /// </summary>
        public int? globalYuan { get; set; }

        public string schoolname { get; set; }

        public string cityEname { get; set; }

        public string stateEname { get; set; }

        public string countryEname { get; set; }

        public string teamName { get; set; }

        /// <summary>
        /// int? here, unlike the Int16 projectID in Showcase2 and RubricData.
        /// </summary>
        public int? projectID { get; set; }

        public string projectName { get; set; }

        public string countrySC { get; set; }

        public string fullname { get; set; }

        public string photoAddr { get; set; }

        /// <summary>
        /// Not nullable, so it reads 0 when never set.
        /// </summary>
        public int Teamid { get; set; }
    }
}
