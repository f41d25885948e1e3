/*
 * Checks the post page: its details and comments oldest first, like, comment with cancel and ok,
 * refresh without duplicates, link taps and the missing-id fallback. OpenPost logs in with one
 * process and opens group 1's feed item in a second, returning that run's last screen.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace GroupsForWp7.Tests
{
    public class PostTests
    {
        static string OpenPost(Phone phone, int index, params string[] commands)
        {
            phone.Login();
            // The extra commands run after the post is open, in the same process.
            return Phone.Last(phone.Run(new[] { "tap listGroups 1", "tap listFeed " + index }.Concat(commands).ToArray()));
        }

        [Fact]
        public void OpeningAPostShowsItAndItsCommentsOldestFirst()
        {
            var screen = OpenPost(new Phone(), 2);

            Assert.Contains("listPost 0: Robin Reed | The trail map for Saturday | Ridge Trail | image: https://maps.example.org/trail.png | 2 likes | 2 comments\n", screen);
            Assert.Contains("listComments 0: Pat Phone | I'll bring the tea. | ", screen);
            Assert.Contains("listComments 1: Sam Stone | Count me in. | ", screen);
        }

        [Fact]
        public void LikeAddsOneLike()
        {
            Assert.Contains("| 2 likes\n", OpenPost(new Phone(), 1, "bar like"));
        }

        [Fact]
        public void CommentIsPostedLastAfterOk()
        {
            var phone = new Phone();
            // OpenPost has logged in, so the next Run on this phone needs no login.
            Assert.DoesNotContain("listComments 2", OpenPost(phone, 2, "bar comment", "type Not this", "cancel"));

            var screen = Phone.Last(phone.Run("tap listGroups 1", "tap listFeed 2", "bar comment", "type Nice map", "ok"));

            Assert.Contains("listComments 2: Pat Phone | Nice map | ", screen);
            // The comment count in the post row goes up with the new comment.
            Assert.Contains("| 3 comments\n", screen);
        }

        [Fact]
        public void RefreshShowsEachCommentOnce()
        {
            // Refreshing twice must not add the loaded comments again.
            var screen = OpenPost(new Phone(), 2, "bar refresh", "bar refresh");

            Assert.Single(Regex.Matches(screen, "I'll bring the tea"));
            Assert.DoesNotContain("listComments 2", screen);
        }

        [Fact]
        public void TappingThePostsNameOrPictureOpensItsLink()
        {
            // Login and both taps run in one process, so output holds every browser line.
            var output = new Phone().Run("ok", "tap listGroups 1", "tap listFeed 2", "tap listPost 0 TextBlock", "tap listPost 0 Image");

            Assert.Contains("> tap listPost 0 TextBlock\nbrowser: https://maps.example.org/trail\n", output);
            // Both the name and the picture of this post open the same link.
            Assert.Contains("> tap listPost 0 Image\nbrowser: https://maps.example.org/trail\n", output);
        }

        [Fact]
        public void WithoutAnIdItOpensGroups()
        {
            var phone = new Phone();
            phone.Login();

            Assert.StartsWith("== Groups.xaml", Phone.Last(phone.RunAt("/Post.xaml")));
        }
    }
}
