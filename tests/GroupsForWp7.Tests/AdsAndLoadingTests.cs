/*
 * Runs the app on the console phone from scripted input and checks its text output: the same
 * commands give three [ad] markers in the Phone helper's run and none once the licence is set to
 * paid, and [loading] shows before the first message box but not at the end.
 */
using System.Text.RegularExpressions;
using Facebook;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Xunit;

namespace GroupsForWp7.Tests
{
    public class AdsAndLoadingTests
    {
        const string Commands = "ok\ntap listGroups 1\ntap listFeed 2\n";

        [Fact]
        public void AdsShowOnlyInTheTrial()
        {
            var trial = new Phone().Run(Commands.TrimEnd().Split('\n'));
            Assert.Equal(3, Regex.Matches(trial, @"\[ad\]").Count);

            // Paid, by this test's own call, on a phone run in this process.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("phone").FullName);
            LicenseInformation.SetTrial(false);
            WebBrowser.Network = FacebookServer.Page;
            var paid = new StringWriter();

            // Exit code 0 and reaching Post.xaml show the paid run got through every tap, so the
            // missing [ad] markers do not come from a run that stopped early.
            Assert.Equal(0, ConsolePhone.Run(typeof(App), null, new StringReader(Commands), paid));
            Assert.Contains("== Post.xaml", paid.ToString());
            Assert.DoesNotContain("[ad]", paid.ToString());
        }

        [Fact]
        public void LoadingShowsUntilTheAnswerIsIn()
        {
            var output = new Phone().Run("cancel", "ok");
            var underMessage = output.Substring(0, output.IndexOf("message: "));

            Assert.Contains("[loading]", Phone.Last(underMessage));
            Assert.DoesNotContain("[loading]", Phone.Last(output));
        }
    }
}
