/*
 * Plain data holder for one notification: sender and receiver, linked ids, a string timestamp,
 * title and content, and an isnew flag.
 */
namespace GARLALIO.預存models
{
    public class Notification
    {
        public int id { get; set; }

        public int type { get; set; }

        public string sender { get; set; }

        public string receiver { get; set; }

        public int showcaseid { get; set; }

        public string datetime { get; set; }

        public string content { get; set; }

        public string contentTitle { get; set; }

        public int projectid { get; set; }

        public bool isnew { get; set; }

        /// <summary>
        /// classid is a string, while the other ids here are ints.
        /// </summary>
        public string classid { get; set; }

    }
}
