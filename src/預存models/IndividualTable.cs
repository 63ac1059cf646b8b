/*
 * Plain data holder for per-username totals, with first and last names kept separately.
 */
namespace GARLALIO.預存models
{
    public class IndividualTable
    {
        public string username { get; set; }

        public int totalCount { get; set; }

        public int totalduringCount { get; set; }

        public string firstname { get; set; }
        public string lastname { get; set; }
    }
}
