/*
 * Checks what the app shows at launch and on the login page: the login page with no saved session,
 * a session written under an older version being cleared, an alert for a malformed e-mail, and the
 * way to the register page and back. Each test starts from the empty data folder made by
 * PhoneTest.
 */
using System.IO;
using Xunit;

namespace dordanix.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void WithNoSavedSessionTheAppOpensLoginPage()
        {
            string screen = Phone.Start();
            Assert.Contains("== LoginPage ==", screen);
            Assert.Contains("[entry E-Mail]", screen);
            Assert.Contains("[entry Password]", screen);
            Assert.Contains("[button Login]", screen);
        }

        [Fact]
        public void ASessionSavedUnderAnOlderVersionStillOpensLoginPage()
        {
            // The files are written before Start so the app finds them at launch.
            File.WriteAllText(Path.Combine(DataFolder, "token.txt"), "old-token");
            File.WriteAllText(Path.Combine(DataFolder, "all_user_data.txt"), "{}");
            File.WriteAllText(Path.Combine(DataFolder, "reset_token.txt"), "0.9.0 - 0");

            Assert.Contains("== LoginPage ==", Phone.Start());
            // The marker is rewritten and the saved token cleared.
            Assert.NotEqual("0.9.0 - 0", Stored("reset_token"));
            Assert.Equal("", Stored("token"));
        }

        [Fact]
        public void AMalformedEmailIsRefusedWithAnAlert()
        {
            Phone.Start();
            // Only the e-mail is typed; its format is refused before any login call.
            string screen = Run("type E-Mail mario", "tap Login");
            Assert.Contains("== alert ==", screen);
            Assert.Contains("Campo errato", screen);
            Assert.Contains("E-Mail", screen);

            screen = Run("accept");
            Assert.DoesNotContain("== alert ==", screen);
            Assert.Contains("== LoginPage ==", screen);
        }

        [Fact]
        public void RegisterOpensRegisterPageAndCancelReturns()
        {
            Phone.Start();
            string screen = Run("tap Registrati");
            Assert.Contains("== RegisterPage ==", screen);
            // The cancel icon is the white variant, so the match includes its folder.
            Assert.Contains("== LoginPage ==", Run("tap " + Numbered(screen, "white_icons.cancel.png")));
        }
    }
}
