/*
 * Plain data holder for a showcase summary row, with the update time kept as a string.
 */
namespace GARLALIO.預存models
{
    public class showcaseData
    {
        public string hwTitle { get; set; }

        public string teamName { get; set; }

        public string hwUpdateTime { get; set; }

        public string country { get; set; }

        public string schoolName { get; set; }

        /// <summary>
        /// Nullable, so an entry without a score can stay null instead of showing 0.
        /// </summary>
        public double? averageScore { get; set; }

        public string fileAddr { get; set; }
    }
}
