/*
 * Each test drives the app on the phone host against the freshly reset web service, logs in as the
 * seeded user, and checks the printed screen text of the home page and the pages it opens: flats,
 * refresh, messages, notification option, password change, logout, developer tools and service
 * failure. Assertions through Mario read or change the service's own user record, while Stored
 * reads the files the app wrote into the test's data folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using dordanix.Views;
using EtWebServices;
using Xamarin.Forms;
using Xunit;

namespace dordanix.Tests
{
    public class HomeTests : PhoneTest
    {
        /// <summary>
        /// Looked up again on every read, so changes made through it land on the record the app
        /// fetches next; First throws if the seed lacks this e-mail.
        /// </summary>
        User Mario => Server.Users.First(u => u.Email == "mario.rossi@example.it");

        [Fact]
        public void HomeShowsTheUsersNameFlatsAndUnreadCount()
        {
            Phone.Start();
            string screen = Login();
            // The screen prints the page header and then one line per item, so this match fails if
            // any line comes between the greeting and the name.
            Assert.Contains("== OverviewPage ==\nCiao\nMario Rossi\n", screen);
            // Tappable items carry a "#N" prefix, so the two flats are the second and third
            // numbered items, in this order.
            Assert.Contains("#2 Casa Rossi\n#3 Mansarda Olmi\n", screen);
            // The unread count follows the button text after two spaces; later tests expect a bare
            // "Leggi" line once nothing is unread.
            Assert.Contains("Leggi  2\n", screen);
        }

        [Fact]
        public void AFlatOpensExplorerAndTheDirettaFlatLoadsFirst()
        {
            // OpenFlat taps the first flat, which lands on the counters detail page.
            string screen = OpenFlat();
            Assert.Contains("== Detail_contatori ==", screen);
            // App objects are read on the phone's main thread through Invoke.
            Assert.True(Phone.Main.Invoke(() => Phone.App.MainPage is Explorer));
            // The menu icon's number is taken from the screen rather than fixed.
            screen = Run("tap " + Numbered(screen, "menu.png"));
            Assert.Contains("== MenuPage ==\nCasa Rossi\n", screen);
            // Disappearing and then appearing again must not add the menu's list entry a second
            // time, which the single match checks.
            screen = ShowAgain(() => ((FlyoutPage)Phone.App.MainPage).Flyout);
            Assert.Single(Regex.Matches(screen, "Elenco Ripartitori"));

            Run("tap " + Numbered(screen, "home.png"));
            // The listener is attached before the tap so every main-page change it causes is
            // recorded, in order.
            List<string> pages = PagesShown();
            screen = Run("tap \"Mansarda Olmi\"");
            Assert.Equal(new[] { "DirettaLoadingPage", "Explorer" }, pages);
            Assert.Contains("== Detail_consumo_corrente_diretta ==\n#1 [image-button dordanix.Assets.Images.blue_icons.menu.png]\nMansarda Olmi\n", screen);
        }

        [Fact]
        public void AggiornaFetchesTheDataAgainAndReturnsHome()
        {
            Phone.Start();
            Login();
            // The name changes only on the service after login, so the new name shows only if
            // refreshing really fetches again and saves the reply.
            Mario.Name = "Mario Rossi Olmi";
            string screen = Run("tap \"Aggiorna consumi\"");
            Assert.Contains("== OverviewPage ==\nCiao\nMario Rossi Olmi\n", screen);
            Assert.Contains("Mario Rossi Olmi", Stored("all_user_data"));
        }

        [Fact]
        public void MessagesAreListedAndMarkedReadOnTheServer()
        {
            Phone.Start();
            Login();
            string screen = Run("tap Leggi");
            // The unread icon sits under unread messages only; the second message has none.
            Assert.Contains("Casa Rossi\nLettura di febbraio\n[image dordanix.Assets.Images.unread.png]\n01/03/2025\n", screen);
            Assert.Contains("Mansarda Olmi\nLettura in diretta attiva\n10/01/2025\n", screen);
            Assert.Contains("Casa Rossi\nRendiconto disponibile\n[image dordanix.Assets.Images.unread.png]\n20/09/2024\n", screen);

            screen = Run("tap " + Numbered(screen, "back.png"));
            Assert.Contains("== OverviewPage ==", screen);
            Assert.Contains("Leggi\n", screen);
            // Coming back, the count is gone and reopening the list shows no unread icon, so
            // reading marked the messages on the service.
            Assert.DoesNotContain("unread.png", Run("tap Leggi"));
        }

        [Fact]
        public void TheNotificationOptionIsSavedOnTheServer()
        {
            Phone.Start();
            Login();
            string screen = Run("tap \"Opzioni Notifiche\"");
            // Toggles the item that prints as checked; it must then print unchecked as #2.
            screen = Run("check " + Numbered(screen, "[x]"));
            Assert.Contains("#2 [ ]", screen);
            Assert.False(Mario.Push);
            Assert.Contains("\"Options\",\"Value\":[[false]]", Stored("all_user_data"));
            Assert.Contains("== OverviewPage ==", Run("tap " + Numbered(screen, "back.png")));
        }

        [Fact]
        public void PasswordChangeChecksBothPasswordsThenLogsOut()
        {
            Phone.Start();
            Login();
            string done = Numbered(Run("tap \"Cambio Password\""), "done.png");
            // The current password is wrong, and both new ones match.
            Run("type \"Password Attuale\" sbagliata", "type \"Nuova Password\" nuova123", "type \"Ripetere Password\" nuova123");
            Assert.Contains("La vecchia password non è valida.", Run("tap " + done));
            // Accepting closes the alert and the fields keep their text, so only the changed
            // fields are typed again.
            Run("accept", "type \"Password Attuale\" mario123", "type \"Ripetere Password\" nuova456");
            Assert.Contains("Le due password devono coincidere.", Run("tap " + done));
            // After two refusals the service still holds the old password.
            Assert.Equal("mario123", Mario.Password);

            Run("accept", "type \"Ripetere Password\" nuova123");
            Assert.Contains("Reset password completato", Run("tap " + done));
            Assert.Equal("nuova123", Mario.Password);
            // Accepting the success alert leads to the login page, where only the new password
            // works.
            Assert.Contains("== LoginPage ==", Run("accept"));
            Assert.Contains("== OverviewPage ==", Login(password: "nuova123"));
        }

        [Fact]
        public void LogoutOpensLoginPageAndClearsTheStoredSession()
        {
            Phone.Start();
            Login();
            // Stored gives "" for a missing file, so the later checks pass whether logout empties
            // the files or deletes them.
            Assert.NotEqual("", Stored("token"));
            Assert.Contains("== LoginPage ==", Run("tap Disconnetti"));
            Assert.Equal("", Stored("token"));
            Assert.Equal("", Stored("all_user_data"));
        }

        [Fact]
        public void DeveloperToolsListThePhonesSizeAndDensity()
        {
            Phone.Start();
            Login();
            string screen = Run("tap \"Le tue unità immobiliari\"");
            Assert.Contains("== DeveloperTools ==", screen);
            // The size and density come from the phone host's display.
            Assert.Contains("Width  (px): 411\nHeight (px): 731\nDPI X: 320\nDPI Y: 320\nX rateo: 2\nY rateo: 2\n", screen);
            Assert.Contains("== OverviewPage ==", Run("tap " + Numbered(screen, "back.png")));
        }

        [Fact]
        public void WhenTheServerFailsTheHomeActionsSaySoAndComeBackHome()
        {
            Phone.Start();
            Login();
            // Failing stays on until the next test's constructor clears it.
            Server.Failing = true;
            Assert.Contains("Aggiornamento fallito", Run("tap \"Aggiorna consumi\""));
            string screen = Run("accept");
            // The home page keeps the data loaded before the failure, with no unread count.
            Assert.Contains("== OverviewPage ==\nCiao\nMario Rossi\n", screen);
            Assert.Contains("#2 Casa Rossi\n#3 Mansarda Olmi\n", screen);
            Assert.Contains("Leggi\n", screen);

            Assert.Contains("Impossibile caricare i messaggi.", Run("tap Leggi"));
        }
    }
}
