using System.Threading.Tasks;
using dordanix.Models.ResponseModels;
using dordanix.Tools;

namespace dordanix.Services
{
    public static class PushPollService
    {
        /// <summary>
        /// Returns 0 when the reply cannot be parsed, so a failure looks the same as having no
        /// unread messages.
        /// </summary>
        static async Task<int> getUnreadMessages()
        {
            var data = await RemoteWebService.getUnreadMessages();
            var splitted_data = new SimpleResponse().load(data.content); //size is 1
            int count = 0;
            try
            {
                // Strips quotes and double brackets, e.g. "[[\"3\"]]" becomes 3.
                count = int.Parse(splitted_data[0].Replace("\"", "").Replace("[[", "").Replace("]]", ""));
            }
            catch(System.Exception e)
            {
                DebugService.log(e);
            }
            return count;
        }

        /// <summary>
        /// Runs only when a token is stored. Raises a local notification only when the unread count
        /// differs from the last count it stored, so repeated polls with the same count stay
        /// silent; a count of 0 clears the stored one. Always returns 0.
        /// </summary>
        public async static Task<int> pool()
        {
            if(FileIoService.Read("token") != "")
            {
                int count = await getUnreadMessages();
                DebugService.log("Polling unread messages: " + count.ToString());
                if(count > 0)
                {
                    string count_string = count.ToString();
                    string known_unread_messages_string = FileIoService.Read("known_unreads");
                    
                    // Storing the count before notifying keeps the next poll with the same count
                    // from alerting again.
                    if(known_unread_messages_string == "" || known_unread_messages_string != count_string)
                    {
                        DebugService.log("Polling unread messages: new messages! Notify!");

                        FileIoService.Write("known_unreads", count_string);
                        var pnh = new PushNotificationsHandler();
                        pnh.launchLocalNotification("DORDANIX", "Hai dei nuovi messaggi non letti.", "Clicca per accedere all'app.");
                    }
                }
                else
                {
                    // Nothing unread: the next unread messages are new, whatever their count.
                    FileIoService.Write("known_unreads", "");
                }
            }

            return 0;
        }
    }
}
