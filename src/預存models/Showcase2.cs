/*
 * Holds one showcase entry: team, project, homework and file details, plus view, rubric, comment
 * and COC counts. The only constructor takes all 18 values and copies each into its property, so
 * callers must supply every one. The setters stay public, so values can still change afterwards.
 */
using System;

namespace GARLALIO.預存models
{
    public class Showcase2
    {
        /// <summary>
        /// The parameter order differs from the property order, and many neighbours share a type
        /// (rubricTotalScore, viewCount and rubricSubmitCount are all int), so positional arguments
        /// in the wrong order compile without error; named arguments avoid this.
        /// </summary>
        public Showcase2(string countryName, string hwTitle, byte weekID, string homeworkName, string fileAddr, int rubricTotalScore, int viewCount, int rubricSubmitCount, DateTime homeworkUploadTime, Int16 projectID, int teamID, string teamCaptain, int COCPoint, byte homeworkID, string projectName, int showcaseCommentCount, int showcaseid, string teamName)
        {
            this.countryName = countryName;
            this.hwTitle = hwTitle;
            this.weekID = weekID;
            this.homeworkName = homeworkName;
            this.fileAddr = fileAddr;
            this.rubricTotalScore = rubricTotalScore;
            this.viewCount = viewCount;
            this.rubricSubmitCount = rubricSubmitCount;
            this.homeworkUploadTime = homeworkUploadTime;
            this.projectID = projectID;
            this.teamID = teamID;
            this.teamCaptain = teamCaptain;
            this.COCPoint = COCPoint;
            this.homeworkID = homeworkID;
            this.projectName = projectName;
            this.showcaseCommentCount = showcaseCommentCount;
            this.showcaseid = showcaseid;
            this.teamName = teamName;
        }

        public int teamID { get; set; }

        public string teamName { get; set; }

        public string teamCaptain { get; set; }

        public string projectName { get; set; }

        public int COCPoint { get; set; }

        /// <summary>
        /// Int16 holds -32768 to 32767, and byte holds 0 to 255 for weekID and homeworkID below.
        /// </summary>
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

        /// <summary>
        /// A DateTime here, whereas showcaseData keeps its update time as a string.
        /// </summary>
        public DateTime homeworkUploadTime { get; set; }

        public string homeworkName { get; set; }

        public string countryName { get; set; }
    }
}
