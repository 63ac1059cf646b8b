// Stand-in for the IXVIBEX academy's web API (the server at webApi.Address): the academy's data
// (members, teams, showcases, comments, notices, logins, rubrics...) held in memory, loaded from seed.json.
using System.Text.Json;

namespace Backend;

public class Course
{
    public int projectID { get; set; }
    public string projectName { get; set; }
}

public class Member
{
    public string username { get; set; }
    public string password { get; set; }
    public int ID { get; set; }
    public string email { get; set; }
    public string firstname { get; set; }
    public string lastname { get; set; }
    public string statusname { get; set; }
    public int? globalYuan { get; set; }
    public string schoolname { get; set; }
    public string cityEname { get; set; }
    public string stateEname { get; set; }
    public string countryEname { get; set; }
    public string countrySC { get; set; }
    public int photoId { get; set; }
    public bool academy { get; set; } = true;   // false: the account exists but is outside the academy
    public int? teamID { get; set; }
    public string fullname => firstname + " " + lastname;
}

public class Team
{
    public int teamID { get; set; }
    public string teamName { get; set; }
    public string teamCaptain { get; set; }     // a member's username, or a plain name
    public int projectID { get; set; }
    public int COCPoint { get; set; }
}

/// <summary>Something that happened at a time. The seed gives day (offset from the start day) and time ("HH:mm").</summary>
public abstract class Dated
{
    public int day { get; set; }
    public string time { get; set; }
    public DateTime at { get; set; }
}

public class Showcase : Dated   // at = homework upload time
{
    public int showcaseid { get; set; }
    public int teamID { get; set; }
    public int weekID { get; set; }
    public int homeworkID { get; set; }
    public string hwTitle { get; set; }
    public string homeworkName { get; set; }
    public string fileAddr { get; set; }
    public int viewCount { get; set; }
    public int rubricTotalScore { get; set; }
    public int rubricSubmitCount { get; set; }
    public int showcaseCommentCount { get; set; }   // kept equal to the number of its comments
}

public class Comment : Dated
{
    public int orderID { get; set; }
    public string username { get; set; }
    public int commentShowcaseID { get; set; }
    public int commentType { get; set; }            // 1 top-level, 2 reply, 3 reply to a reply
    public string commentContent { get; set; }
    public string commentReplyID { get; set; } = "0";
    public string commentBelowID { get; set; } = "0";
}

public class Notice : Dated
{
    public int id { get; set; }
    public int type { get; set; }                   // 1 new artifact, 2 new comment to a team, 3 new response to a member
    public string sender { get; set; }
    public string receiver { get; set; }            // a username or a team id
    public int showcaseid { get; set; }
    public int projectid { get; set; }
}

public class LoginRecord : Dated
{
    public string username { get; set; }
    public int type { get; set; }                   // 1 login, 2 logout
    public int stay { get; set; }                   // seconds stayed in this session (logins only)
}

public class ForumMessage : Dated
{
    public int teamID { get; set; }
}

public class Mail : Dated
{
    public int teamID { get; set; }
}

public class RubricRow
{
    public int orderID { get; set; }
    public short rubricProjectID { get; set; }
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

public class RubricAnswer : Dated
{
    public string username { get; set; }
    public int showcaseid { get; set; }
    public int projectID { get; set; }
    public string week { get; set; }
    public int[] answers { get; set; }
    public int total { get; set; }
}

public class StarRating : Dated
{
    public string username { get; set; }
    public int showcaseid { get; set; }
    public int score { get; set; }
}

/// <summary>A page view / search the app reports (CourseView, TeamChoose, SearchMembers...).</summary>
public class ActivityRecord : Dated
{
    public string kind { get; set; }
    public string username { get; set; }
    public string detail { get; set; }
}

public class Academy
{
    public List<Course> Courses { get; set; } = new();
    public List<Member> Members { get; set; } = new();
    public List<Team> Teams { get; set; } = new();
    public List<Showcase> Showcases { get; set; } = new();
    public List<Comment> Comments { get; set; } = new();
    public List<Notice> Notices { get; set; } = new();
    public List<LoginRecord> Logins { get; set; } = new();
    public List<ForumMessage> ForumMessages { get; set; } = new();
    public List<Mail> Mails { get; set; } = new();
    public List<RubricRow> RubricRows { get; set; } = new();
    public List<RubricAnswer> RubricAnswers { get; set; } = new();
    public List<StarRating> StarRatings { get; set; } = new();
    public List<ActivityRecord> Activities { get; set; } = new();

    /// <summary>The local day the state was loaded; seed day offsets count from it.</summary>
    public DateTime StartDay { get; private set; }

    /// <summary>A fresh state from seed.json (beside the assembly).</summary>
    public static Academy Load()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "seed.json");
        if (!File.Exists(path))
            path = Path.Combine(Path.GetDirectoryName(typeof(Academy).Assembly.Location), "seed.json");
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        var a = JsonSerializer.Deserialize<Academy>(File.ReadAllText(path), options);
        a.StartDay = DateTime.Today;
        var dated = a.Showcases.Cast<Dated>().Concat(a.Comments).Concat(a.Notices).Concat(a.Logins)
            .Concat(a.ForumMessages).Concat(a.Mails).Concat(a.RubricAnswers).Concat(a.StarRatings).Concat(a.Activities);
        foreach (var d in dated)
            d.at = a.StartDay.AddDays(d.day).Add(TimeSpan.Parse(d.time ?? "12:00"));
        foreach (var s in a.Showcases)
            a.RecountComments(s);
        return a;
    }

    /// <summary>The member named by username, numeric ID or e-mail.</summary>
    public Member FindMember(string who)
    {
        if (string.IsNullOrWhiteSpace(who)) return null;
        who = who.Trim();
        return Members.FirstOrDefault(m => m.username == who)
            ?? Members.FirstOrDefault(m => m.ID.ToString() == who || string.Equals(m.email, who, StringComparison.OrdinalIgnoreCase));
    }

    public Team FindTeam(int? teamID) => Teams.FirstOrDefault(t => t.teamID == teamID);

    public Course FindCourse(int? projectID) => Courses.FirstOrDefault(c => c.projectID == projectID);

    public Showcase FindShowcase(int showcaseid) => Showcases.FirstOrDefault(s => s.showcaseid == showcaseid);

    /// <summary>The captain as a member (null when the captain is only a name).</summary>
    public Member CaptainOf(Team t) => t == null ? null : FindMember(t.teamCaptain);

    public HashSet<string> MemberNames(int teamID) => Members.Where(m => m.teamID == teamID).Select(m => m.username).ToHashSet();

    public int CourseOf(Showcase s) => FindTeam(s.teamID)?.projectID ?? 0;

    public int LoginCount(string username) => Logins.Count(l => l.type == 1 && l.username == username);

    public int StayTotal(string username) => Logins.Where(l => l.type == 1 && l.username == username).Sum(l => l.stay);

    public void RecountComments(Showcase s) => s.showcaseCommentCount = Comments.Count(c => c.commentShowcaseID == s.showcaseid);

    /// <summary>Monday of the week holding the given day.</summary>
    public static DateTime WeekStart(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));
}
