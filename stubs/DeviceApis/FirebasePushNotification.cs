// Stand-in for Plugin.FirebasePushNotification: topics are kept in memory; the phone stand-in hands pushes and
// openings to the app's IPushNotificationHandler.
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public interface IPushNotificationHandler
    {
        void OnError(string error);
        void OnOpened(NotificationResponse response);
        void OnReceived(IDictionary<string, object> parameters);
        void OnAction(NotificationResponse response);
    }

    public class NotificationResponse
    {
        public NotificationResponse(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }
        void Subscribe(string topic);
        void UnsubscribeAll();
        void ClearAllNotifications();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new PhonePush();

        class PhonePush : IFirebasePushNotification
        {
            readonly List<string> topics = new List<string>();

            public string[] SubscribedTopics => topics.ToArray();

            public void Subscribe(string topic)
            {
                if (!topics.Contains(topic)) topics.Add(topic);
            }

            public void UnsubscribeAll() => topics.Clear();

            /// <summary>
            /// Does nothing in this stub, whereas the plugin removes the app's notifications
            /// already shown on the device.
            /// </summary>
            public void ClearAllNotifications() { }
        }
    }
}
