/*
 * Checks the login flow: starting without a token, saving the token when the dialog is allowed,
 * showing a failure when it is denied, and going back to the dialog when the stored token is
 * refused. Each test reads the printed screens and the settings file of a fresh phone.
 */
using Xunit;

namespace GroupsForWp7.Tests
{
    public class LoginTests
    {
        [Fact]
        public void StartsOnLoginWithFacebooksDialogWithoutAToken()
        {
            var screen = new Phone().Run();

            // With no stored token the app opens Login first, which starts the OAuth URL in the
            // browser and shows the dialog.
            Assert.StartsWith("== Login.xaml", screen);
            Assert.Contains("browser: https://www.facebook.com/dialog/oauth?", screen);
            Assert.Contains("dialog: Facebook login (ok, cancel)", screen);

            // Groups, which sent the user here, is off the back stack: Back closes the app.
            Assert.EndsWith("> back\n", new Phone().Run("back"));
        }

        [Fact]
        public void AllowingSavesTheTokenAndOpensGroups()
        {
            var phone = new Phone();

            Assert.StartsWith("== Groups.xaml", Phone.Last(phone.Login()));
            Assert.Contains("login_access_token\tString\ttoken-pat", phone.Settings);
        }

        [Fact]
        public void DenyingShowsTheFailureAndTheDialogAgain()
        {
            var phone = new Phone();
            // Cancel denies access; the following ok only dismisses the failure message, after
            // which the dialog is shown again.
            var output = phone.Run("cancel", "ok");

            Assert.Contains("message: Login or Authorization Failed!", output);
            Assert.StartsWith("== Login.xaml", Phone.Last(output));
            Assert.Contains("dialog: Facebook login", Phone.Last(output));
            Assert.DoesNotContain("token-pat", phone.Settings);
        }

        [Fact]
        public void ARefusedTokenSendsTheUserToTheDialog()
        {
            var phone = new Phone();
            phone.Login();
            // The fake graph rejects the revoked token, so the next launch must fall back to
            // Login.
            phone.Settings = phone.Settings.Replace("token-pat", "token-revoked");

            // The first screen is Login, and the ok then signs in again and saves a new token.
            var output = phone.Run("ok");

            Assert.StartsWith("== Login.xaml", output);
            Assert.Contains("dialog: Facebook login", output);
            Assert.StartsWith("== Groups.xaml", Phone.Last(output));
            Assert.Contains("token-pat", phone.Settings);
        }
    }
}
