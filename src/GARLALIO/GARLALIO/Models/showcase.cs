using System;

namespace GARLALIO.Models
{
    public class showcase
    {
        public int teamID { get; set; }

        public string teamName { get; set; }

        public string teamCaptain { get; set; }

        public string projectName { get; set; }

        public int COCPoint { get; set; }

        public Int16 projectID { get; set; }

        public byte weekID { get; set; }

        public byte homeworkID { get; set; }

        public string hwTitle { get; set; }

        public string fileAddr { get; set; }

        public int showcaseid { get; set; }

        public int viewCount { get; set; }

        public int rubricTotalScore { get; set; }

        public int rubricSubmitCount { get; set; }

        public int showcaseCommentCount { get; set; }

        public DateTime homeworkUploadTime { get; set; }

        public string homeworkName { get; set; }

        public string countryName { get; set; }

        public string countrySC { get; set; }
    }
}
