/*
 * Plain data holder for login count and duration per date, with dates kept as strings.
 */
namespace GARLALIO.預存models
{
    public class LoginStayTime
    {
        public string loginDateCalendar { get; set; }

        public string loginDate { get; set; }

        public int loginCounter { get; set; }

        public int loginDurationTotal { get; set; }

    }
}
