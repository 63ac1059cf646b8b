/*
 * Exercises member search, the profile picture picker and the contact page on an app logged in
 * through the login page. Search is checked for its three-character minimum, for the activity
 * records the server gets for each search and each opened member, and for the keyword history that
 * the icon:F159 line brings back and "Clear History" empties.
 */
using Xunit;

namespace GARLALIO.Tests
{
    public class MemberTests
    {
        [Fact]
        public void SearchMembers_FindsKeepsHistory_AndOpensAMember()
        {
            using (var phone = Phone.LoggedIn())
            {
                // A fresh start has no search history, so the tab shows "No Records".
                Assert.Contains("No Records", phone.Do("go Search Members"));
                phone.Type("First Name / User Name", "go");
                // A two-character keyword is refused with an alert before any search is made.
                Assert.Contains("Keyword must be at least 3 characters", phone.Tap("icon:F016"));
                phone.Answer("OK");

                phone.Type("First Name / User Name", "gom");
                var found = phone.Tap("icon:F016");
                Assert.Contains("] img:icon:F002 Gray | Carla Gomez(carla_gomez) | img:icon:F05B Gray", found);
                Assert.Contains(phone.State.Activities, a => a.kind == "SearchMembers" && a.detail == "gom");

                var popup = phone.Tap("Carla Gomez(carla_gomez)");
                Assert.StartsWith("== popup SearchMemberPopupPage ==", popup);
                Assert.Contains("carla.gomez@example.edu", popup);
                Assert.Contains(phone.State.Activities, a => a.kind == "SearchMembersDetail" && a.detail == "carla_gomez");
                phone.Do("back");

                phone.Tap("icon:F159");
                phone.Type("First Name / User Name", "zzz");
                var none = phone.Tap("icon:F016");
                Assert.Contains("There's no match data.", none);
                var history = phone.Tap("icon:F159");
                Assert.DoesNotContain("There's no match data.", history);
                // The history lists keywords newest first, so "zzz" comes before "gom", and the
                // no-match message from the last search is gone.
                Assert.Contains("img:icon:F6A7 Gray\nzzz\nimg:icon:F6A7 Gray\ngom\n", history);

                var cleared = phone.Tap("Clear History");
                Assert.Contains("No Records", cleared);
                Assert.DoesNotContain("gom", cleared);
                // Clearing also removes the Clear History line itself, leaving only "No Records".
                Assert.DoesNotContain("Clear History", cleared);
            }
        }

        [Fact]
        public void APickedProfilePicture_TurnsRed_IsSent_AndShowsOnHome()
        {
            using (var phone = Phone.LoggedIn())
            {
                phone.Do("go Settings");
                var pictures = phone.Tap("Profile Picture");
                Assert.StartsWith("== ProfilePicture ==", pictures);
                Assert.Contains("[-] (OK)", pictures);
                // Each picture line has a gray marker. All 24 start gray, and (OK) has no number
                // ("[-]"), so it can't be tapped yet.
                Assert.Equal(24, pictures.Split("img:icon:F058 Gray").Length - 1);

                var picked = phone.Tap("/APP_Photo/17.png");
                Assert.Contains("img:icon:F058 Red | img:" + phone.Server.Address + "/APP_Photo/17.png", picked);
                // Picking picture 17 turns only its marker red, leaving 23 gray, and gives (OK) a
                // number, which makes it tappable.
                Assert.Equal(23, picked.Split("img:icon:F058 Gray").Length - 1);
                Assert.Matches(@"\[\d+\] \(OK\)", picked);

                Assert.StartsWith("== Setting ==", phone.Tap("(OK)"));
                // The new photo is sent in the background, so the test polls the server state, up
                // to 100 times 50 ms apart, before checking that the home page shows picture 17.
                Phone.Until(() => phone.State.Members.Single(m => m.username == "amy_chen").photoId == 17);
                Assert.Contains($"img:{phone.Server.Address}/APP_Photo/17.png", phone.Do("go Home"));
            }
        }

        [Fact]
        public void ContactUs_Opens()
        {
            using (var phone = Phone.LoggedIn())
            {
                var contact = phone.Do("go Contact Us");
                Assert.Contains("Contact Us", contact);
                Assert.Contains("IXVIBEX Cyber Academy", contact);
            }
        }
    }
}
