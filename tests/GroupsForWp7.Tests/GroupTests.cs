/*
 * Drives the group page through the console phone and checks its feed, info and member pivots,
 * posting a status or photo, refreshing, link taps, opening a post and the missing-id fallback.
 * Each test logs in with one process and then starts new processes on the same store, so the saved
 * token opens Groups directly. The group with id 200 is cached as 200.bin, which is how these
 * tests see that the feed was loaded.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace GroupsForWp7.Tests
{
    public class GroupTests
    {
        /// <summary>
        /// Logs in by answering ok to the login dialog, so every later Run on this phone starts
        /// with a stored token.
        /// </summary>
        static Phone LoggedIn()
        {
            var phone = new Phone();
            phone.Login();
            return phone;
        }

        [Fact]
        public void OpeningAGroupShowsItsFeedInfoAndMembers()
        {
            var phone = LoggedIn();
            // All three commands go to one process, so its output holds the feed screen, then
            // pivot 1 (group info), then pivot 2 (members).
            var output = phone.Run("tap listGroups 1", "pivot 1", "pivot 2");

            Assert.Contains("listFeed 0: Robin Reed | Who has a spare map?\n", output);
            Assert.Contains("listFeed 2: Robin Reed | The trail map for Saturday | Ridge Trail | image: https://maps.example.org/trail.png", output);
            Assert.Contains("description\nWeekend walks in the hills.\nowner\nRobin Reed\nprivacy\nOPEN\n", output);
            Assert.Contains("listMembers 2: image: https://graph.facebook.com/102/picture | Sam Stone", output);
            Assert.Contains("Who has a spare map?", File.ReadAllText(phone.File("200.bin")));
        }

        [Fact]
        public void PostingAStatusPutsItOnTopAfterOk()
        {
            var phone = LoggedIn();
            // Cancel must throw the typed text away, so the last screen of this run must not show
            // it.
            Assert.DoesNotContain("Not this", Phone.Last(phone.Run("tap listGroups 1", "bar post", "type Not this", "cancel")));

            // A new process reloads the feed, so this screen shows whether the ok post reached the
            // top of the list.
            var screen = Phone.Last(phone.Run("tap listGroups 1", "bar post", "type Hello hikers", "ok"));

            Assert.Contains("listFeed 0: Pat Phone | Hello hikers\n", screen);
        }

        [Fact]
        public void PostingAChosenPhotoPutsItOnTop()
        {
            var phone = LoggedIn();
            var photo = Path.Combine(phone.Store, "summit.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            // Cancelling the photo chooser leaves the existing top post in place.
            Assert.Contains("listFeed 0: Robin Reed", Phone.Last(phone.Run("tap listGroups 1", "bar photo", "cancel")));

            var screen = Phone.Last(phone.Run("tap listGroups 1", "bar photo", "photo " + photo));

            // The posted photo's id is the group id, an underscore and a number the fake graph
            // makes up, so the regex accepts any digits.
            Assert.Matches(@"listFeed 0: Pat Phone \| image: https://graph.facebook.com/200_\d+/picture\n", screen);
        }

        [Fact]
        public void RefreshLoadsTheFeedAgain()
        {
            var phone = LoggedIn();
            // One process is kept open with Start and Send, so the refresh acts on a page that is
            // already showing, not on a fresh launch.
            var process = phone.Start();
            Phone.Send(process, "tap listGroups 1");
            File.Delete(phone.File("200.bin"));

            // Send waits for the screen up to its bar line, so the refresh has rewritten the cache
            // before the next line checks it.
            Phone.Send(process, "bar refresh");

            Assert.NotNull(phone.File("200.bin"));
            // Closing stdin ends the phone's command loop so the process can exit.
            process.StandardInput.Close();
            process.WaitForExit();
        }

        [Fact]
        public void TappingANameOrPictureOpensItsLink()
        {
            var phone = LoggedIn();
            // Three taps land on links but only two print a browser line; tapping the TextBlock of
            // feed item 0 must open nothing.
            var output = phone.Run("tap listGroups 1", "tap listFeed 2 TextBlock", "tap listFeed 1 Image", "tap listFeed 0 TextBlock");

            Assert.Contains("> tap listFeed 2 TextBlock\nbrowser: https://maps.example.org/trail\n", output);
            Assert.Contains("> tap listFeed 1 Image\nbrowser: https://photos.example.org/summit\n", output);
            Assert.Equal(2, Regex.Matches(output, "browser: ").Count);
        }

        [Fact]
        public void TappingAPostOpensItAndNoIdOpensGroups()
        {
            var phone = LoggedIn();

            Assert.StartsWith("== Post.xaml\nHiking Club\n", Phone.Last(phone.Run("tap listGroups 1", "tap listFeed 2")));
            // Opening Group.xaml with no group id must land on Groups.
            Assert.StartsWith("== Groups.xaml", Phone.Last(phone.RunAt("/Group.xaml")));
        }
    }
}
