/*
 * Checks the FbGroups readers against nested dictionaries and lists built by Obj: each test passes
 * them through a FromData method or a dictionary Get helper and asserts both the parsed fields and
 * the fallback for missing or unreadable values, then checks GetFriendlyTime's wording at several
 * ages.
 */
using FbGroups;
using Xunit;

namespace GroupsForWp7.Tests
{
    // The rules of src/FbGroups that every feed rests on.
    public class FbModelTests
    {
        /// <summary>
        /// Arguments alternate key and value, so Obj("id", "1") holds one entry; an odd count
        /// throws IndexOutOfRangeException on the last key.
        /// </summary>
        static Dictionary<string, object> Obj(params object[] pairs)
        {
            var o = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) o[(string)pairs[i]] = pairs[i + 1];
            return o;
        }

        [Theory]
        [InlineData("LINK", FbPostType.Link)]
        [InlineData("photo", FbPostType.Photo)]
        [InlineData("video", FbPostType.Video)]
        [InlineData("checkin", FbPostType.Status)]
        public void PostTypeIsReadWithoutCaseAndDefaultsToStatus(string type, FbPostType expected)
        {
            Assert.Equal(expected, FbPost.FromData(Obj("type", type)).Type);
        }

        [Fact]
        public void PostReadsRecipientsActionsAndLikesGivenAsANumber()
        {
            var post = FbPost.FromData(Obj("id", "1_2",
                "to", Obj("data", new List<object> { Obj("id", "200", "name", "Hiking Club") }),
                "actions", new List<object> { Obj("name", "Comment", "link", "https://example.org/c") },
                "likes", "7"));

            Assert.Equal("Hiking Club", post.To.Single().Name);
            Assert.Equal("https://example.org/c", post.Actions.Single().Link);
            Assert.Equal(7, post.Likes.Count);
            Assert.Empty(post.Likes.Likes);
            // A missing message reads as an empty string but missing comments as null, so Comments
            // needs a null check.
            Assert.Equal("", post.Message);
            Assert.Null(post.Comments);
            Assert.Equal(0, FbPost.FromData(Obj("likes", "many")).Likes.Count);
        }

        [Fact]
        public void CommentsAndLikesReadTheirDataAndCount()
        {
            var comments = FbComments.FromData(Obj("count", 2L, "data", new List<object> { Obj("id", "c1", "message", "hi", "from", Obj("id", "101", "name", "Robin")) }));
            var likes = FbLikes.FromData(Obj("data", new List<object> { Obj("id", "100", "name", "Pat") }));

            // Count comes from the count field, 2, though data holds one comment, and the likes
            // below, with no count field, keep 0 despite one entry.
            Assert.Equal(2, comments.Count);
            Assert.Equal("Robin", comments.Comments.Single().From.Name);
            Assert.Equal(0, likes.Count);
            Assert.Equal("Pat", likes.Likes.Single().Name);
            Assert.Empty(FbComments.FromData(Obj()).Comments);
        }

        [Fact]
        public void GroupWithoutBookmarkOrderSortsFirst()
        {
            Assert.Equal(-1, FbGroup.FromData(Obj("id", "1")).BookmarkOrder);
            Assert.Equal(3, FbGroup.FromData(Obj("id", "1", "bookmark_order", 3L)).BookmarkOrder);
        }

        [Fact]
        public void DictionaryReadsFallBackToTheirDefaults()
        {
            var data = Obj("n", "x", "b", "yes", "l", 5L, "d", "not a date");

            // "n" holds "x", which is no number, so the given 9 comes back; with no default,
            // GetInt32 gives -1. GetValue returns the default 4 although "l" holds the long 5L.
            Assert.Equal(-1, data.GetInt32("missing"));
            Assert.Equal(9, data.GetInt32("n", 9));
            Assert.True(data.GetBool("b", true));
            Assert.True(data.GetBool("missing", true));
            Assert.Equal(4, data.GetValue("l", 4));
            Assert.Null(data.GetDateTime("d"));
            Assert.Empty(data.GetObject("missing"));
            Assert.Empty(data.GetObjectList("missing"));
        }

        [Theory]
        [InlineData(-60, "not yet")]
        [InlineData(1, "one second ago")]
        [InlineData(90, "a minute ago")]
        [InlineData(600, "10 minutes ago")]
        [InlineData(3000, "an hour ago")]
        [InlineData(3 * 3600, "3 hours ago")]
        [InlineData(30 * 3600, "yesterday")]
        [InlineData(5 * 86400, "5 days ago")]
        [InlineData(95 * 86400, "3 months ago")]
        [InlineData(800 * 86400, "2 years ago")]
        public void FriendlyTimeStepsUp(int secondsAgo, string expected)
        {
            // The rows sit inside bands: 90 s reads a minute, 3000 s (50 minutes) an hour, 30
            // hours yesterday, 95 days 3 months and 800 days 2 years, while a time 60 s ahead
            // reads not yet.
            Assert.Equal(expected, new FbBaseObject().GetFriendlyTime(DateTime.Now.AddSeconds(-secondsAgo)));
        }
    }
}
