/*
 * Tests the Groups page: the cached and bookmark-ordered group list, opening a group, the settings
 * pivot (caching, clear cache, logout, upgrade) and the trial prompt. Most actions that change
 * stored state ask for ok or cancel first, and the tests try cancel before ok to show that cancel
 * changes nothing. State is checked in the isolated store through Phone.File and the tab-separated
 * settings text.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace GroupsForWp7.Tests
{
    public class GroupsTests
    {
        [Fact]
        public void ListsMyGroupsByBookmarkOrderAndCachesThem()
        {
            var phone = new Phone();
            var screen = Phone.Last(phone.Login());

            // Book Swap (201) comes before Hiking Club (200), so the order is not by id; Chess
            // Nights is left off the list.
            Assert.Contains("listGroups 0: image: https://graph.facebook.com/201/picture?access_token=token-pat | Book Swap", screen);
            Assert.Contains("listGroups 1: image: https://graph.facebook.com/200/picture?access_token=token-pat | Hiking Club", screen);
            Assert.DoesNotContain("Chess Nights", screen);
            Assert.Contains("Hiking Club", File.ReadAllText(phone.File("megroups.bin")));

            // A changed copy of graph.json is passed by FACEBOOK_GRAPH; the new name showing while
            // megroups.bin exists proves the list is fetched again and not only read from the
            // cache.
            phone.Graph = Path.Combine(phone.Store, "graph.json");
            File.WriteAllText(phone.Graph, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "graph.json")).Replace("Hiking Club", "Hill Walkers"));
            Assert.Contains("listGroups 1: image: https://graph.facebook.com/200/picture?access_token=token-pat | Hill Walkers", phone.Run());
        }

        [Fact]
        public void TappingAGroupOpensItWithItsName()
        {
            var phone = new Phone();
            phone.Login();

            Assert.StartsWith("== Group.xaml\nHiking Club\n", Phone.Last(phone.Run("tap listGroups 1")));
        }

        [Fact]
        public void TheCachingSettingIsStored()
        {
            var phone = new Phone();
            phone.Login();
            // Tapping the checkbox flips it from on to off.
            Assert.Contains("[ ] use caching", phone.Run("pivot 1", "tap use caching"));

            // The page query makes the app start on the settings pivot, which the header marks
            // with asterisks.
            var screen = phone.RunAt("/Groups.xaml?page=settings");

            Assert.Contains("groups | *settings*", screen);
            Assert.Contains("[ ] use caching", screen);
            Assert.Contains("use_caching\tBoolean\tFalse", phone.Settings);
        }

        [Fact]
        public void ClearCacheDeletesTheStoreAfterOk()
        {
            var phone = new Phone();
            phone.Login();
            phone.Run("tap listGroups 1");

            // Cancel must keep the cache; 200.bin was written when the group was opened above.
            phone.Run("pivot 1", "tap clear cache", "cancel");
            Assert.NotNull(phone.File("200.bin"));

            // After ok deletes the store, pivot 0 must still list the groups.
            var screen = Phone.Last(phone.Run("pivot 1", "tap clear cache", "ok", "pivot 0"));
            Assert.Null(phone.File("200.bin"));
            Assert.Contains("listGroups 1:", screen);
        }

        [Fact]
        public void LogoutClearsTheTokenAndOpensTheDialogAfterOk()
        {
            var phone = new Phone();
            phone.Login();
            Assert.StartsWith("== Groups.xaml", Phone.Last(phone.Run("pivot 1", "tap logout", "cancel")));

            var screen = Phone.Last(phone.Run("pivot 1", "tap logout", "ok"));

            Assert.StartsWith("== Login.xaml", screen);
            Assert.Contains("dialog: Facebook login", screen);
            // Logout leaves the token key in place with an empty value and deletes the cached
            // group list.
            Assert.Contains("login_access_token\tString\t\n", phone.Settings);
            Assert.Null(phone.File("megroups.bin"));
        }

        [Fact]
        public void UpgradeOpensTheMarketplaceAndTheTrialAsksOnceAfterTwoHours()
        {
            var phone = new Phone();
            phone.Login();
            Assert.Contains("marketplace: YOUR_APPLICATION_ID", phone.Run("pivot 1", "tap upgrade to pro"));
            Assert.DoesNotContain("Upgrade to Pro?", phone.Run());

            // The trial prompt needs two hours since first launch, so the stored launch time is
            // moved back three hours in round-trip ("o") format.
            var threeHoursAgo = DateTime.UtcNow.AddHours(-3).ToString("o");
            phone.Settings = Regex.Replace(phone.Settings, "first_launch_time\tDateTime\t.*", "first_launch_time\tDateTime\t" + threeHoursAgo);
            // Ok answers the Upgrade to Pro? message, which opens the marketplace.
            var output = phone.Run("ok");

            Assert.Contains("message: Upgrade to Pro?", output);
            Assert.Contains("marketplace: YOUR_APPLICATION_ID", output);
            // The next launch must not ask again.
            Assert.DoesNotContain("Upgrade to Pro?", phone.Run());
        }
    }
}
