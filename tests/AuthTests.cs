/*
 * Drives the app on the simulated phone with text commands and checks what each step prints, what
 * the phone stores and what the server then holds. The login tests cover the right and a wrong
 * password and a session reopened at start. The registration tests share Register, which starts
 * the phone, fills in every field and taps the done icon by the number it has on the screen. The
 * last test walks password recovery for an unknown and then a known address.
 */
using System.Collections.Generic;
using System.Linq;
using dordanix.Services;
using Xunit;

namespace dordanix.Tests
{
    public class AuthTests : PhoneTest
    {
        [Fact]
        public void TheRightPasswordLoadsTheUsersDataAndStoresTheSession()
        {
            Phone.Start();
            // Obtained before Login and checked after it, so it must list the pages the login
            // shows: the waiting page, then the overview.
            List<string> pages = PagesShown();
            string screen = Login();
            Assert.Equal(new[] { "LoadingPleaseWaitPage", "OverviewPage" }, pages);
            Assert.Contains("== OverviewPage ==", screen);
            Assert.Contains("Mario Rossi", screen);
            Assert.Contains("Casa Rossi", screen);
            Assert.Contains("Mansarda Olmi", screen);
            // The session token is 32 lowercase hex characters, and the typed password must not
            // appear in what is stored under password.
            Assert.Matches("^[0-9a-f]{32}$", Stored("token"));
            Assert.Contains("\"Casa Rossi\"", Stored("all_user_data"));
            Assert.Equal("mario.rossi@example.it", Stored("last_valid_email"));
            Assert.DoesNotContain("mario123", Stored("password"));
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndLoginPageShowsAgain()
        {
            Phone.Start();
            string screen = Login(password: "sbagliata");
            // The refusal shows as an alert over the waiting page; accepting it leads back to
            // LoginPage, and the stored token stays an empty string.
            Assert.Contains("== LoadingPleaseWaitPage ==", screen);
            Assert.Contains("Le credenziali inserite non sono valide", screen);
            Assert.Contains("== LoginPage ==", Run("accept"));
            Assert.Equal("", Stored("token"));

            // Changing only the domain of the address also gets the refusal.
            Assert.Contains("Le credenziali inserite non sono valide", Login("mario.rossi@example.info"));
        }

        [Fact]
        public void ASessionSavedUnderTheCurrentVersionOpensOverviewPageAtStart()
        {
            Phone.Start();
            Login();
            Assert.Contains("== LoginPage ==", Phone.Start()); // the first start after a login records the version
            // With the version now recorded, this login leaves a session that the next start opens
            // directly.
            Login();
            string screen = Phone.Start();
            Assert.Contains("== OverviewPage ==", screen);
            Assert.Contains("Casa Rossi", screen);
        }

        string Register(string serial, string fiscalCode = "VRDNNA80A41L219X")
        {
            Phone.Start();
            Run("tap Registrati", "type E-Mail anna.verdi@example.it", "type Nome Anna", "type Cognome Verdi",
                "type \"Numero di telefono\" 3331234567", "type \"Codice Fiscale\" " + fiscalCode, "type \"Matricola Dispositivo\" " + serial);
            // The done button has no caption, so its "#N" number is read from the current screen
            // before tapping.
            return Run("tap " + Numbered(Phone.Screen(), "white_icons.done.png"));
        }

        [Fact]
        public void ASerialWithNoCodeRegistersTheUserAndReturnsToLoginPage()
        {
            // This serial needs no code, so the user is created at once and the alert is the last
            // step before login.
            string screen = Register("30130001");
            Assert.Contains("Registrazione completata", screen);
            Assert.Contains("La password è stata inviata a anna.verdi@example.it", screen);
            Assert.Contains("== LoginPage ==", Run("accept"));
            Assert.Equal(new[] { 13 }, Server.Users.Single(u => u.Email == "anna.verdi@example.it").Flats);
        }

        [Fact]
        public void ASerialThatNeedsACodeAsksForItOnRegisterRadPage()
        {
            Assert.Contains("Codice richiesto", Register("30130002"));
            Assert.Contains("== RegisterRadPage ==", Run("accept"));
            // Until the code is accepted, no user with this address exists on the server.
            Assert.DoesNotContain(Server.Users, u => u.Email == "anna.verdi@example.it");
            // A wrong code leaves RegisterRadPage showing, so this one done number serves both
            // attempts.
            string done = Numbered(Phone.Screen(), "white_icons.done.png");
            Assert.Contains("Codice errato", Run("type Codice 1111", "tap " + done));
            Assert.Contains("== RegisterRadPage ==", Run("accept"));
            string screen = Run("type Codice 4821", "tap " + done);
            Assert.Contains("Registrazione completata", screen);
            Assert.Contains("== LoginPage ==", Run("accept"));
            Assert.Equal(new[] { 13 }, Server.Users.Single(u => u.Email == "anna.verdi@example.it").Flats);
        }

        [Fact]
        public void AMalformedFiscalCodeIsNamedAndNothingIsSent()
        {
            string screen = Register("30130001", "VRDNNA80");
            Assert.Contains("Campo errato", screen);
            Assert.Contains("'Codice Fiscale'", screen);
            Assert.Contains("== RegisterPage ==", Run("accept"));
            // The count stays at two, the users the other tests log in as, so the malformed fiscal
            // code stopped the registration before it reached the server.
            Assert.Equal(2, Server.Users.Count);
        }

        [Fact]
        public void PasswordRecoveryForAKnownEmailIsDoneAndAnUnknownOneFails()
        {
            Phone.Start();
            ShowAgain(() => Phone.App.MainPage);
            List<string> pages = PagesShown();
            // The done number comes from the recovery page that "Clicca qui" opens, and is reused
            // for both attempts because an error leaves that page showing.
            string done = Numbered(Run("tap \"Clicca qui\""), "white_icons.done.png");
            Assert.Equal(new[] { "PasswordRecoveryPage" }, pages);
            string screen = Run("type E-Mail nessuno@example.it", "tap " + done);
            Assert.Contains(AjaxService.GENERAL_ERROR, screen);
            Assert.Contains("== PasswordRecoveryPage ==", Run("accept"));

            screen = Run("type E-Mail laura.bianchi@example.it", "tap " + done);
            Assert.Contains("Fatto", screen);
            Assert.Contains("== LoginPage ==", Run("accept"));
            // A successful recovery replaces the user's password on the server, so the seeded one
            // no longer matches.
            Assert.NotEqual("laura123", Server.Users.Single(u => u.Email == "laura.bianchi@example.it").Password);
        }
    }
}
