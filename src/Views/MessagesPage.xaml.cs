using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Services;
using dordanix.Tools;
using dordanix.Models;
using Plugin.FirebasePushNotification;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        public MessagesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();
            CrossFirebasePushNotification.Current.ClearAllNotifications();
            DependencyService.Get<IPermissions>().resetBadges();

            initMessages();
        }

        private async void initMessages()
        {
            // The loading label is the only initial child, so more than one child means messages
            // were already rendered; returning here keeps repeated appearances from adding
            // duplicates. After a failure only the label remains, so the next appearance retries.
            if (layoutTarget.Children.Count > 1)
                return;

            bool success = await DataService.initMessages();

            if (success)
            {
                parseMessages();
                // parseMessages appends its views before its first await, so they already sit
                // after the loading label when it is removed here.
                layoutTarget.Children.Remove(layoutTarget.Children[0]);
            }
            else
            {
                ((Label)layoutTarget.Children[0]).Text = "Impossibile caricare i messaggi.";
            }
        }

        public void back(object sender, EventArgs e)
        {
            NavigationService.navigate("OverviewPage");
        }

        async void parseMessages()
        {
            List<UserMessage> messages = ContextService.messages;

            // A null list shows the same label as an empty one.
            if (messages == null)
            {
                layoutTarget.Children.Add(new Label() { Text = "Non ci sono messaggi per te.", Style = (Style)Resources["NoMsg"] });
                return;
            }

            if (messages.Count > 0)
            {
                string unreadIds = "";

                foreach (var msg in messages)
                {
                    DebugService.log(msg.ToString());
                    layoutTarget.Children.Add(getMessageView(msg));
                    
                    if (!msg.isRead)
                    {
                        // Builds a comma-separated id list; unread ids 4 and 9 give "4,9".
                        if (unreadIds.Length > 0)
                            unreadIds = unreadIds + ",";

                        unreadIds = unreadIds + msg.id;
                    }
                }
                
                layoutTarget.Children.Add(new Frame() { BackgroundColor = Color.Transparent }); // Filler

                // The server is only called when at least one message was unread.
                if (unreadIds.Length > 0)
                    await RemoteWebService.notifyMessageRead(unreadIds);
            }
            else
            {
                layoutTarget.Children.Add(new Label() { Text = "Non ci sono messaggi per te.", Style = (Style)Resources["NoMsg"] });
            }
        }

        View getMessageView(UserMessage m)
        {
            StackLayout s = new StackLayout() { Orientation = StackOrientation.Vertical };

            Label lineSeparator = new Label() { Style = (Style)Resources["Separator"] };

            StackLayout titleContent = new StackLayout() { Orientation = StackOrientation.Horizontal };
            Label title = new Label() { Style = (Style)Resources["Title"], Text = m.title };
            Image unreadIco = new Image { Style = (Style)Resources["UnreadIco"], Source = ImageSource.FromResource("dordanix.Assets.Images.unread.png") };

            // Opacity 0 keeps the icon's width in the row, so read and unread titles get the same
            // space.
            if (m.isRead)
                unreadIco.Opacity = 0;

            titleContent.Children.Add(title);
            titleContent.Children.Add(unreadIco);

            // A date like "12-05-2020" becomes "12/05/2020".
            Label date = new Label() { Style = (Style)Resources["SubTitle"], Text = m.sentDate.Replace("-", "/") };
            Label body = new Label() { Style = (Style)Resources["Body"], Text = m.body };
            Label location = new Label() { Style = (Style)Resources["LocationName"], Text = m.location_name};

            s.Children.Add(location);
            s.Children.Add(titleContent);
            s.Children.Add(date);
            s.Children.Add(body);
            s.Children.Add(lineSeparator);

            return s;
        }
    }
}
