/*
 * Holds fixed settings for an Azure Notification Hub: a listen-only connection string, the hub
 * name and a channel name.
 */
namespace ElviNex
{
    public class AzureConstants
    {
        /// <summary>
        /// Uses the listen access policy, so this string can receive but not send notifications.
        /// </summary>
        public const string ListenConnectionString = "Endpoint=sb://notificationhubns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<LISTEN_SHARED_ACCESS_KEY>";
        public const string NotificationHubName = "DordanixNotificationHub";
        public const string NotificationCoreChannel = "general";
    }
}
