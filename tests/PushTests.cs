/*
 * Tests push and poll handling: pushes are turned into phone notifications only when addressed to
 * the logged-in user's e-mail, polls notify once about unread messages and only with a session,
 * opening a notification chooses the page by session, and the developer push page lists and adds
 * topics. The app's handler ignores pushes for 5 s after each one, so every push or poll goes
 * through Push, which first sleeps until 5.2 s have passed since the last one. The phone is
 * stopped only after that wait, so the pause never runs past the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dordanix.Tools;
using System.Threading;
using Plugin.FirebasePushNotification;
using Xunit;

namespace dordanix.Tests
{
    /// <summary>
    /// IDisposable is implemented again explicitly so the wait runs before the base Dispose stops
    /// the phone.
    /// </summary>
    public class PushTests : PhoneTest, IDisposable
    {
        /// <summary>
        /// MinValue means the first push never waits.
        /// </summary>
        DateTime lastPush = DateTime.MinValue;

        /// <summary>A push or a poll, and the 5 s the app's handler then ignores others (its pause is static).</summary>
        string Push(string command)
        {
            WaitOutPause();
            lastPush = DateTime.Now;
            return Run(command);
        }

        void WaitOutPause()
        {
            // Example: a push 2 s ago gives 5.2 − 2 = 3.2 s of sleep; the extra 0.2 s is a margin
            // over the handler's 5 s.
            TimeSpan pause = lastPush.AddSeconds(5.2) - DateTime.Now;
            if (pause > TimeSpan.Zero) Thread.Sleep(pause);
        }

        /// <summary>The pause ends on the phone's main thread, so the phone stays on until it has.</summary>
        void IDisposable.Dispose()
        {
            WaitOutPause();
            // Calls the base class's public Dispose, which stops the phone.
            Dispose();
        }

        string OpenDeveloperPushPage()
        {
            Run("tap \"Opzioni Notifiche\"");
            // The first six taps stay on the options page; the seventh opens the developer push
            // page.
            for (int i = 1; i < 7; i++) Assert.Contains("== OptionsPage ==", Run("tap \"go to push\""));
            return Run("tap \"go to push\"");
        }

        [Fact]
        public void APushToTheUsersEmailBecomesANotificationOthersAreDroppedAllAreListed()
        {
            Phone.Start();
            Login();
            OpenDeveloperPushPage();
            // The address differs in letter case and still matches; notification ids count from 0
            // rather than taking the push's id.
            Assert.Contains("[phone] notification id=0 title=Per Mario body=Letture pronte", Push("push email=Mario.Rossi@example.it;title=Per Mario;body=Letture pronte;id=77"));
            Assert.DoesNotContain("[phone] notification", Push("push email=laura.bianchi@example.it;title=Per Laura;body=x"));
            Assert.DoesNotContain("[phone] notification", Push("push title=Per nessuno;body=y"));
            WaitOutPause();
            lastPush = DateTime.Now;
            // A direct handler call with a null sound also starts the pause, so it waits and
            // stamps lastPush by hand; the next notification being id 2 shows this call produced
            // id 1.
            Phone.Main.Invoke(() => { new PushNotificationsHandler().OnReceived(new Dictionary<string, object> { ["email"] = "mario.rossi@example.it", ["title"] = "Senza suono", ["sound"] = null }); return 0; });
            Assert.Contains("[phone] notification id=2 title=Dopo", Push("push email=mario.rossi@example.it;title=Dopo;body=z"));

            string screen = Run("tap Aggiorna");
            // The page lists every received push, dropped ones included, with blank fields for
            // missing keys.
            Assert.Contains("title: Per Mario | body: Letture pronte | id: 77 |  |  |  |  push has been accepted.", screen);
            Assert.Contains("email: laura.bianchi@example.it | title: Per Laura | body: x |  |  |\n", screen);
            Assert.Contains("Received push: |  | title: Per nessuno | body: y |  |  |\n", screen);
        }

        [Fact]
        public void PollNotifiesOnceForUnreadMessagesAndNotAtAllLoggedOut()
        {
            Phone.Start();
            Login();
            Assert.Contains("[phone] notification id=0 title=DORDANIX body=Hai dei nuovi messaggi non letti.", Push("poll"));
            // The same unread messages do not notify a second time.
            Assert.DoesNotContain("[phone] notification", Push("poll"));

            Run("tap Leggi");
            Assert.DoesNotContain("[phone] notification", Push("poll"));
            Server.Reset();  // the messages unread again, and a new session to be had
            Run("tap " + Numbered(Phone.Screen(), "back.png"), "tap Disconnetti");
            Login();
            // Ids keep counting from the earlier notification.
            Assert.Contains("[phone] notification id=1 title=DORDANIX", Push("poll"));

            Run("tap Disconnetti");
            // Without the known unreads a logged-in poll would notify, so silence here comes from
            // having no session.
            File.Delete(Path.Combine(DataFolder, "known_unreads.txt"));
            Assert.DoesNotContain("[phone] notification", Push("poll"));
        }

        [Fact]
        public void OpeningANotificationShowsOverviewPageWithASessionLoginPageWithout()
        {
            Phone.Start();
            Login();
            Run("tap \"Casa Rossi\"");
            // "open" acts as opening a notification; from a flat it goes to the overview.
            Assert.Contains("== OverviewPage ==", Run("open"));
            Run("tap Disconnetti");
            Assert.Contains("== LoginPage ==", Run("open"));
        }

        [Fact]
        public void TheDeveloperPushPageListsAndAddsTopics()
        {
            Phone.Start();
            Login();
            string screen = OpenDeveloperPushPage();
            Assert.Contains("== DeveloperPushPage ==", screen);
            // The user's own topic and the general one are registered at login.
            Assert.Contains("\nmariorossiexampleit\ngeneral\n", screen);

            // An empty name and an already registered name are refused with alerts; a new name is
            // added.
            Assert.Contains("Il canale non può essere stringa vuota.", Run("tap \"Aggiungi canale\""));
            Assert.Contains("'general' è già stato registrato", Run("accept", "type \"Nome canale\" general", "tap \"Aggiungi canale\""));
            Assert.Contains("Il canale 'prove1' è stato registrato.", Run("accept", "type \"Nome canale\" prove1", "tap \"Aggiungi canale\""));
            Assert.Contains("\nmariorossiexampleit\ngeneral\nprove1\n", Run("accept"));
            Assert.Equal(new[] { "mariorossiexampleit", "general", "prove1" }, CrossFirebasePushNotification.Current.SubscribedTopics);

            Run("tap " + Numbered(Phone.Screen(), "back.png"), "tap Disconnetti");
            // Logging out unsubscribes every topic.
            Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
        }
    }
}
