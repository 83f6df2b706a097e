/*
 * Receives push notifications from the Firebase plugin and decides which ones reach the device's
 * notification system. OnReceived lets through at most one notification per pause window, and only
 * when its email field matches, ignoring case, the last valid email stored on the device. Accepted
 * notifications get a new persisted id and go to the platform IMetrics service. Every notification
 * that gets past the pause and email checks is logged to the developer page, and
 * launchLocalNotification feeds a locally built notification through the same path.
 */
using System;
using System.Collections.Generic;

using dordanix.Models;
using dordanix.Services;
using dordanix.Views;

using Xamarin.Essentials;

using Xamarin.Forms;

using Plugin.FirebasePushNotification;
using System.Threading.Tasks;

namespace dordanix.Tools
{
    public class PushNotificationsHandler : IPushNotificationHandler
    {
        /// <summary>
        /// Shared by all instances; while it is true, OnReceived drops incoming notifications
        /// instead of queuing them.
        /// </summary>
        static bool paused = false;

        private static async void unpause_notification_handler()
        {
            // Runs fire-and-forget, so the pause lasts about five seconds after OnReceived
            // returns.
            await Task.Delay(5000);
            paused = false;
        }

        public void OnError(string error)
        {
            DebugService.log(error);
        }

        private IDictionary<string, object> buildLocalNotification(string title = "DORDANIX", string body = "Hai dei nuovi messaggi non letti.", string subtitle= "Clicca per accedere all'app.")
        {
            IDictionary<string, object> fakeNotification = new Dictionary<string, object>();

            fakeNotification.Add(new KeyValuePair<string, object>("title", title));
            fakeNotification.Add(new KeyValuePair<string, object>("body", body));
            fakeNotification.Add(new KeyValuePair<string, object>("subtitle", subtitle));
            fakeNotification.Add(new KeyValuePair<string, object>("priority", "high"));
            // Carrying the device's own stored email lets the local notification pass OnReceived's
            // email check.
            fakeNotification.Add(new KeyValuePair<string, object>("email", FileIoService.Read("last_valid_email")));

            return fakeNotification;
        }

        public void launchLocalNotification(string title = "DORDANIX", string body = "Hai dei nuovi messaggi non letti.", string subtitle = "Clicca per accedere all'app.")
        {
            IDictionary<string, object> fakeNotification = buildLocalNotification(title, body, subtitle);
            OnReceived(fakeNotification);
        }

        public void OnOpened(NotificationResponse response)
        {
            // Clears the in-memory message list before navigating; a stored token decides between
            // the login and overview pages.
            ContextService.messages = new List<UserMessage>();

            if (FileIoService.Read("token") == "")
            {
                NavigationService.navigate("LoginPage");
            }
            else
            {
                NavigationService.navigate("OverviewPage");
            }
        }

        private string stringifyNotification(IDictionary<string, object> parameters)
        {
            string buffer = "Received push:\n\n";
            foreach (var p in parameters)
            {
                buffer += p.Key + ": " + p.Value?.ToString() + "\n";
            }
            buffer += "\n\n";

            return buffer;
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
            // Set before any other work, so a second notification arriving meanwhile is dropped.
            // Both exits below start the five-second release.
            if (paused) { return; }
            paused = true;


            var push_notification_string = stringifyNotification(parameters);
            DebugService.log(push_notification_string);

            // notifica ricevuta + email del telefono
            string active_email = FileIoService.Read("last_valid_email");

            // check email
            if (active_email == "")
            {
                // With no stored email nothing can match, so the notification is neither accepted
                // nor added to the developer page.
                unpause_notification_handler();
                return;
            }

            List<string[]> parameters_as_string_array = new List<string[]>();
            foreach (var p in parameters)
            {
                parameters_as_string_array.Add(new string[]
                {
                    p.Key, p.Value?.ToString() ?? ""
                });
            }
            // The key match is exact and case-sensitive. A missing email key yields an empty
            // value, which never matches the non-empty stored email, so the notification is only
            // logged.
            var push_notification_target_email = getValueForKey(parameters_as_string_array, "email");

            if(active_email.ToLowerInvariant()==push_notification_target_email.ToLowerInvariant())
            {
                DebugService.log("Notification accepted.");
                acceptNotification(parameters);
                // The log text was built before acceptNotification replaced the id, so it shows
                // the id as received.
                push_notification_string += "\n push has been accepted.\n";
            }

            DeveloperPushPage.addPush(push_notification_string);

            unpause_notification_handler();
        }

        // fix spippolamento incosistente delle chiavi quando il json arriva da apple: aps.alert.x
        private IDictionary<string, object> fixDictionaryKeyNames(IDictionary<string, object> parameters)
        {
            IDictionary<string, object> parameters_fixed  = new Dictionary<string, object>();

            foreach (var p in parameters)
            {
                parameters_fixed.Add(new KeyValuePair<string, object>(
                        p.Key.Replace("aps.alert.", ""),
                        p.Value
                    )
                );
            }

            return parameters_fixed;
        }

        public static int get_incremental_notification_id_as_int()
        {
            // Each call also advances the persisted counter.
            return int.Parse(get_incremental_notification_id());
        }

        private static string get_incremental_notification_id()
        {
            // Persisted counter: the first call yields 0 and each later call the previous value
            // plus one. Unreadable stored text is logged and restarts the count at 0.
            string buffered_index = FileIoService.Read("push_incremental_id");
            int id = 0;
            if (buffered_index != "")
            {
                try
                {
                    id = int.Parse(buffered_index);
                    id++;
                }
                catch (Exception e)
                {
                  DebugService.log(e);
                }
            }
            buffered_index = id.ToString();
            
            FileIoService.Write("push_incremental_id", buffered_index);
            return buffered_index;
        }

        private void acceptNotification(IDictionary<string, object> parameters)
        {
            // il titolo della pagina di notifiche di iOS viene creato in base all'id della notifica
            // quindi concateniamo per fare in modo che si creino più notifiche visibilmente
            if (parameters.ContainsKey("id"))
            {
                // Overwrites any id the sender supplied, inside the caller's own dictionary.
                parameters["id"] = get_incremental_notification_id();
            }else
            {
                parameters.Add(new KeyValuePair<string, object>("id", get_incremental_notification_id()));
            }

            // IMetrics is resolved through DependencyService on each call.
            DependencyService.Get<IMetrics>().acquirePushNotification(parameters);
        }

        private void playSound()
        {
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IAudio>().PlayAudioFile("ring.mp3");
            }else
            {
                DependencyService.Get<IAudio>().PlayAudioFile("ring.m4r");
            }
        }

        private string getValueForKey(List<string[]> key_values, string key)
        {
            foreach (var b in key_values)
            {
                if(b[0]==key)
                {
                    // The first pair with that key wins; the result is empty when there is none.
                    return b[1];
                }
            }
            return "";
        }


        public void OnAction(NotificationResponse response)
        {
            DebugService.log("On action called");
        }
    }
}
