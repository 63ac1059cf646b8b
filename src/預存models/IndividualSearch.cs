/*
 * Plain data holder pairing a user's login count and total duration with names.
 */
namespace GARLALIO.預存models
{
    public class IndividualSearch
    {

        public int loginCounter { get; set; }

        public int loginDurationTotal { get; set; }

        public string username { get; set; }

        public string fullname { get; set; }

    }
}
