/*
 * Plain data holder for one comment record with no behavior; dates and the reply id are kept as
 * strings.
 */
namespace GARLALIO.Models
{
    public class Comments
    {
        public int orderID { get; set; }
        public string username { get; set; }
        public int commentShowcaseID { get; set; }
        /// <summary>
        /// Stored as a byte, so only values 0 to 255 fit.
        /// </summary>
        public byte commentType { get; set; }
        public string commentContent { get; set; }
        public string commentDate { get; set; }
        public string commentReplyID { get; set; }
        public string fullname { get; set; }
        public int replyNumber { get; set; }
        public string color { get; set; }
        public string photoAddr { get; set; }
    }
}
