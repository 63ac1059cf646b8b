// Stand-in for the IXVIBEX academy's web API (the server at webApi.Address): every /api call the
// GARLALIO app makes, answered from (and recorded into) the in-memory Academy state.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Backend;

public static class Program
{
    public static void Main(string[] args) => Api.Build(args, null, Academy.Load(), quiet: false).Run();
}

/// <summary>The stand-in server started in-process, each with its own fresh state.</summary>
public sealed class BackendServer : IDisposable
{
    private readonly WebApplication app;

    private BackendServer(WebApplication app, Academy state, string address)
    {
        this.app = app;
        State = state;
        Address = address;
    }

    public string Address { get; }
    public Academy State { get; }

    public static BackendServer Start(string url = "http://127.0.0.1:0")
    {
        var state = Academy.Load();
        var app = Api.Build(Array.Empty<string>(), url, state, quiet: true);
        app.StartAsync().GetAwaiter().GetResult();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return new BackendServer(app, state, address.TrimEnd('/'));
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}

public class Credentials
{
    public string username { get; set; }
    public string password { get; set; }
}

internal static class Api
{
    private static IResult Str(string s) => Results.Json(s);

    private static string PhotoAddr(HttpRequest req, Member m) => $"{req.Scheme}://{req.Host}/APP_Photo/{m.photoId}.png";

    public static WebApplication Build(string[] args, string url, Academy a, bool quiet)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (url != null) builder.WebHost.UseUrls(url);
        if (quiet) builder.Logging.ClearProviders();
        else builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();

        // One request at a time: the state is plain lists.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try { await next(); } finally { gate.Release(); }
        });

        var api = app.MapGroup("/api");

        // ---- sign-in and presence ----
        api.MapPost("/Userinfo", (Credentials body) =>
        {
            var input = body?.username?.Trim();
            var m = a.FindMember(input);
            if (m == null || m.password != body.password) return Str("nonexist");
            if (!m.academy) return Str("unrelated");
            return Str(m.username == input ? "login" : m.username);
        });

        api.MapGet("/LoginTime", (string username, int type) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.NotFound();
            a.Logins.Add(new LoginRecord { username = m.username, type = type, at = DateTime.Now });
            return Str("success");
        });

        api.MapGet("/StayTime", (string username) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.NotFound();
            var session = a.Logins.LastOrDefault(l => l.type == 1 && l.username == m.username);
            if (session != null) session.stay += 35;
            return Str("success");
        });

        // ---- members ----
        api.MapGet("/UserDetail", (HttpRequest req, string username) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.NotFound();
            var t = a.FindTeam(m.teamID);
            var c = a.FindCourse(t?.projectID);
            return Results.Json(new
            {
                m.username, password = (string)null, m.firstname, m.lastname, m.email, m.statusname, m.globalYuan,
                m.schoolname, m.cityEname, m.stateEname, m.countryEname, teamName = t?.teamName, projectID = t?.projectID,
                projectName = c?.projectName, m.countrySC, m.fullname, photoAddr = PhotoAddr(req, m), Teamid = t?.teamID ?? 0
            });
        });

        api.MapGet("/ChangePhoto", (string username, int photoid) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.NotFound();
            m.photoId = photoid;
            return Str("success");
        });

        api.MapGet("/UserPhoto", (HttpRequest req, string username, string photofile) =>
        {
            var m = a.FindMember(username);
            return m == null ? Results.NotFound() : Str(PhotoAddr(req, m));
        });

        api.MapGet("/SearchPeople", (string condition) =>
        {
            var key = condition?.Trim() ?? "";
            bool Has(string s) => s != null && s.Contains(key, StringComparison.OrdinalIgnoreCase);
            return Results.Json(a.Members.Where(m => m.academy && (Has(m.username) || Has(m.firstname) || Has(m.lastname)))
                .Select(m => new { m.username, m.firstname, m.lastname, fullname = (string)null, m.ID }).ToList());
        });

        // ---- notices ----
        api.MapGet("/Notice", (string username) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.Json(Array.Empty<object>());
            var t = a.FindTeam(m.teamID);
            var teamId = t?.teamID.ToString();
            return Results.Json(a.Notices
                .Where(n => n.receiver == m.username || (teamId != null && n.receiver == teamId) || (t != null && n.type == 1 && n.projectid == t.projectID))
                .OrderByDescending(n => n.at).ThenByDescending(n => n.id)
                .Select(n => new
                {
                    n.id, n.type, n.sender, n.receiver, n.showcaseid, datetime = n.at.ToString("yyyy-MM-dd HH:mm:ss"),
                    content = (string)null, contentTitle = (string)null, n.projectid, isnew = false, classid = (string)null
                }).ToList());
        });

        api.MapGet("/Notice_insert", (int type, string sender, string receiver, int showcaseid, int projectid) =>
        {
            a.Notices.Add(new Notice
            {
                id = a.Notices.Select(n => n.id).DefaultIfEmpty(0).Max() + 1, type = type, sender = sender,
                receiver = receiver, showcaseid = showcaseid, projectid = projectid, at = DateTime.Now
            });
            return Str("success");
        });

        // ---- recorded page views and searches ----
        IResult Record(string kind, string username, string detail)
        {
            a.Activities.Add(new ActivityRecord { kind = kind, username = username, detail = detail, at = DateTime.Now });
            return Str("success");
        }
        api.MapGet("/NotificationRecord", (string username) => Record("NotificationRecord", username, null));
        api.MapGet("/CourseView", (string username, string projectid) => Record("CourseView", username, projectid));
        api.MapGet("/TeamChoose", (string username, string teamid) => Record("TeamChoose", username, teamid));
        api.MapGet("/TeamPageView", (string username) => Record("TeamPageView", username, null));
        api.MapGet("/IndividualView", (string username) => Record("IndividualView", username, null));
        api.MapGet("/Individual_SearchDetail", (string username, string SearchPeople) => Record("Individual_SearchDetail", username, SearchPeople));
        api.MapGet("/Individual_Search", (string username, string keyword) => Record("Individual_Search", username, keyword));
        api.MapGet("/Individual_InformationView", (string username, string odername) => Record("Individual_InformationView", username, odername));
        api.MapGet("/SearchMembers", (string username, string keyword) => Record("SearchMembers", username, keyword));
        api.MapGet("/SearchMembersDetail", (string username, string SearchPeople) => Record("SearchMembersDetail", username, SearchPeople));

        // ---- showcases and teams ----
        object ShowcaseItem(Showcase s)
        {
            var t = a.FindTeam(s.teamID);
            var cap = a.CaptainOf(t);
            return new
            {
                s.teamID, t.teamName, t.teamCaptain, a.FindCourse(t.projectID)?.projectName, t.COCPoint, t.projectID, s.weekID,
                s.homeworkID, s.hwTitle, s.fileAddr, s.showcaseid, s.viewCount, s.rubricTotalScore, s.rubricSubmitCount,
                s.showcaseCommentCount, homeworkUploadTime = DateTime.SpecifyKind(s.at, DateTimeKind.Unspecified), s.homeworkName, countryName = cap?.countryEname, cap?.countrySC
            };
        }

        api.MapGet("/WorkPage", (int projectID) =>
            Results.Json(a.Showcases.Where(s => a.CourseOf(s) == projectID).Select(ShowcaseItem).ToList()));

        api.MapGet("/TeamName", (int projectID) =>
            Results.Json(a.Teams.Where(t => t.projectID == projectID).Select(t => new { t.teamID, t.teamName, t.COCPoint, t.teamCaptain }).ToList()));

        api.MapGet("/TeamRanking", (int teamID, int projectID) =>
        {
            var from = Academy.WeekStart(DateTime.Today);
            var to = from.AddDays(7);
            bool ThisWeek(Dated d) => d.at >= from && d.at < to;
            var names = a.MemberNames(teamID);
            var cases = a.Showcases.Where(s => s.teamID == teamID).Select(s => s.showcaseid).ToHashSet();
            return Results.Json(new
            {
                login = a.Logins.Count(l => l.type == 1 && names.Contains(l.username) && ThisWeek(l)),
                artifact = a.Comments.Count(c => names.Contains(c.username) && ThisWeek(c)),
                received = a.Comments.Count(c => cases.Contains(c.commentShowcaseID) && !names.Contains(c.username) && ThisWeek(c)),
                forum = a.ForumMessages.Count(f => f.teamID == teamID && ThisWeek(f)),
                mail = a.Mails.Count(m => m.teamID == teamID && ThisWeek(m))
            });
        });

        api.MapGet("/TeamData", (int projectID, int teamID) =>
        {
            var t = a.FindTeam(teamID);
            if (t == null) return Results.Json(Array.Empty<object>());
            var cases = a.Showcases.Where(s => s.teamID == teamID).ToList();
            return Results.Json(new[]
            {
                new
                {
                    t.teamName, t.teamCaptain, TotalView = cases.Sum(s => s.viewCount), TotalStar = cases.Sum(s => s.rubricSubmitCount),
                    TotalComment = cases.Sum(s => s.showcaseCommentCount),
                    starScore = cases.Count == 0 ? 0 : cases.Sum(s => s.rubricTotalScore) / cases.Count
                }
            });
        });

        api.MapGet("/ShowCase", (string username, int ShowcaseID) =>
        {
            var s = a.FindShowcase(ShowcaseID);
            if (s == null) return Results.Json(Array.Empty<object>());
            s.viewCount++;
            var t = a.FindTeam(s.teamID);
            var cap = a.CaptainOf(t);
            return Results.Json(new[]
            {
                new
                {
                    s.hwTitle, t?.teamName, hwUpdateTime = s.at.ToString("yyyy-MM-dd HH:mm"), country = cap?.countryEname,
                    schoolName = cap?.schoolname,
                    averageScore = s.rubricSubmitCount > 0 ? Math.Round((double)s.rubricTotalScore / s.rubricSubmitCount, 2) : (double?)null,
                    s.fileAddr
                }
            });
        });

        // ---- comments ----
        object CommentItem(HttpRequest req, Comment c)
        {
            var w = a.FindMember(c.username);
            return new
            {
                c.orderID, c.username, c.commentShowcaseID, c.commentType, c.commentContent, commentDate = c.at.ToString("yyyy-MM-dd HH:mm"),
                c.commentReplyID, fullname = w?.fullname ?? c.username,
                replyNumber = a.Comments.Count(r => r.commentReplyID == c.orderID.ToString()),
                color = w?.statusname == "Teacher" ? "#ff5700" : "#4a90e2", photoAddr = w == null ? null : PhotoAddr(req, w)
            };
        }

        api.MapGet("/Comment", (HttpRequest req, int ShowcaseID) =>
            Results.Json(a.Comments.Where(c => c.commentShowcaseID == ShowcaseID && c.commentType == 1)
                .OrderByDescending(c => c.at).ThenByDescending(c => c.orderID).Select(c => CommentItem(req, c)).ToList()));

        api.MapGet("/MoreComment", (HttpRequest req, int ShowcaseID, int orderID) =>
            Results.Json(a.Comments.Where(c => c.commentShowcaseID == ShowcaseID && c.commentReplyID == orderID.ToString())
                .OrderByDescending(c => c.at).ThenByDescending(c => c.orderID).Select(c => CommentItem(req, c)).ToList()));

        api.MapGet("/ReplyComment", (string username, int commentShowcaseID, int commentType, string commentContent, string commentReplyID, string commentBelowID) =>
        {
            var s = a.FindShowcase(commentShowcaseID);
            if (s == null) return Results.NotFound();
            a.Comments.Add(new Comment
            {
                orderID = a.Comments.Select(c => c.orderID).DefaultIfEmpty(0).Max() + 1,
                username = a.FindMember(username)?.username ?? username, commentShowcaseID = commentShowcaseID, commentType = commentType,
                commentContent = commentContent ?? "", commentReplyID = commentReplyID ?? "0", commentBelowID = commentBelowID ?? "0", at = DateTime.Now
            });
            a.RecountComments(s);
            return Str("success");
        });

        // ---- scoring: rubric for weeks that have one, the five-point scale otherwise ----
        IEnumerable<RubricRow> RubricOf(int projectID, string week) =>
            a.RubricRows.Where(r => r.rubricProjectID == projectID && r.rubricWeek == week && r.delFlag == 0).OrderBy(r => r.orderID);

        api.MapGet("/HasRubric", (int rubricProjectID, string rubricWeek) => Results.Json(RubricOf(rubricProjectID, rubricWeek).Any()));

        api.MapGet("/Rubric", (int rubricProjectID, string rubricWeek) => Results.Json(RubricOf(rubricProjectID, rubricWeek).ToList()));

        api.MapGet("/RubricCheck", (int rubricShowcaseId, string username) =>
        {
            var who = a.FindMember(username)?.username ?? username;
            return Str(a.RubricAnswers.Any(r => r.showcaseid == rubricShowcaseId && r.username == who) ? "Done" : "NoData");
        });

        api.MapGet("/ReplyRubric", (string username, int rubricCount, string rubricWeek, int? rubricAnswer1, int? rubricAnswer2, int? rubricAnswer3,
            int? rubricAnswer4, int? rubricAnswer5, int? rubricAnswer6, int? rubricAnswer7, int rubricProjectID, int rubricShowcaseID) =>
        {
            var s = a.FindShowcase(rubricShowcaseID);
            if (s == null) return Results.NotFound();
            var answers = new[] { rubricAnswer1, rubricAnswer2, rubricAnswer3, rubricAnswer4, rubricAnswer5, rubricAnswer6, rubricAnswer7 }
                .Take(Math.Clamp(rubricCount, 0, 7)).Select(x => x ?? 0).ToArray();
            a.RubricAnswers.Add(new RubricAnswer
            {
                username = a.FindMember(username)?.username ?? username, showcaseid = s.showcaseid, projectID = rubricProjectID,
                week = rubricWeek, answers = answers, total = answers.Sum(), at = DateTime.Now
            });
            s.rubricSubmitCount++;
            s.rubricTotalScore += answers.Sum();
            return Str("success");
        });

        api.MapGet("/FiveStarCheck", (string username, int ShowcaseID) =>
        {
            var who = a.FindMember(username)?.username ?? username;
            return Results.Json(!a.StarRatings.Any(r => r.showcaseid == ShowcaseID && r.username == who));
        });

        api.MapGet("/FiveStar", (string username, int showcaseID, int score) =>
        {
            var s = a.FindShowcase(showcaseID);
            if (s == null) return Results.NotFound();
            a.StarRatings.Add(new StarRating { username = a.FindMember(username)?.username ?? username, showcaseid = s.showcaseid, score = score, at = DateTime.Now });
            s.rubricSubmitCount++;
            s.rubricTotalScore += score;
            return Str("success");
        });

        // ---- individual rankings ----
        api.MapGet("/IndividualRankingTable", () =>
            Results.Json(a.Members.Where(m => m.academy)
                .Select(m => new { m.username, totalCount = a.LoginCount(m.username), totalduringCount = a.StayTotal(m.username), m.firstname, m.lastname })
                .OrderByDescending(x => x.totalCount).ThenByDescending(x => x.totalduringCount).ThenBy(x => x.username).ToList()));

        api.MapGet("/IndividualRankingSearch", (string username) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.NotFound();
            return Results.Json(new { loginCounter = a.LoginCount(m.username), loginDurationTotal = a.StayTotal(m.username), m.username, m.fullname });
        });

        // y: by month over the last 12 months; m: by day of this month; w: by day of this week (stay in seconds).
        api.MapGet("/LoginStay", (string username, string flag) =>
        {
            var m = a.FindMember(username);
            if (m == null) return Results.Json(Array.Empty<object>());
            var today = DateTime.Today;
            var month = new DateTime(today.Year, today.Month, 1);
            bool byMonth = flag == "y";
            var (from, to) = flag switch
            {
                "y" => (month.AddMonths(-11), month.AddMonths(1)),
                "m" => (month, month.AddMonths(1)),
                _ => (Academy.WeekStart(today), Academy.WeekStart(today).AddDays(7))
            };
            return Results.Json(a.Logins.Where(l => l.type == 1 && l.username == m.username && l.at >= from && l.at < to)
                .GroupBy(l => byMonth ? new DateTime(l.at.Year, l.at.Month, 1) : l.at.Date)
                .OrderBy(g => g.Key)
                .Select(g => new
                {
                    loginDateCalendar = g.Key.ToString("yyyy-MM-dd"), loginDate = g.Key.ToString(byMonth ? "yyyy-MM" : "MM/dd"),
                    loginCounter = g.Count(), loginDurationTotal = g.Sum(l => l.stay)
                }).ToList());
        });

        return app;
    }
}
