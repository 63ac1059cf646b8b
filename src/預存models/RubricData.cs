/*
 * Plain data holder for one rubric entry: project, year, week, topic, an option content text,
 * seven separate option slots and a delFlag.
 */
using System;

namespace GARLALIO.預存models
{
    public class RubricData
    {
        public int orderID { get; set; }

        /// <summary>
        /// Int16, like projectID in Showcase2, but unlike the int? projectID in UserDetail, so
        /// values above 32767 don't fit.
        /// </summary>
        public Int16 rubricProjectID { get; set; }

        public string rubricTitle { get; set; }

        public int rubricCount { get; set; }

        public int rubricYear { get; set; }

        public string rubricWeek { get; set; }

        public string rubricTopic { get; set; }

        public string rubricOptionContent { get; set; }

        public string rubricOption1 { get; set; }

        public string rubricOption2 { get; set; }

        public string rubricOption3 { get; set; }

        public string rubricOption4 { get; set; }

        public string rubricOption5 { get; set; }

        public string rubricOption6 { get; set; }

        public string rubricOption7 { get; set; }

        public int delFlag { get; set; }
    }
}
