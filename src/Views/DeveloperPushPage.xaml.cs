/*
 * Shows a developer view of push messages and channels. Messages go through addPush into a static
 * list shared by all instances of the page. Each time the page appears,
 * CallMeOnAppearing.doCallMeOnAppearing runs first, then both lists are rebuilt from App.channels
 * and the stored messages. The refresh button rebuilds only the message list. Adding a channel
 * validates the entry text, registers it through App.registerNewTopic and redraws the channels.
 */
using System;
using System.Collections.Generic;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeveloperPushPage : ContentPage
    {
        /// <summary>
        /// Static, so messages added before the page is created still show when it first appears;
        /// nothing here ever removes them.
        /// </summary>
        public static List<String> stored_push = new List<String>();
        public static void addPush(String push)
        {
            stored_push.Add(push); 
        }

        public DeveloperPushPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();

            showChannels();
            showPushes();
        }

        private void showPushes()
        {
            // Cleared first so that each appearance or refresh replaces the labels instead of
            // appending duplicates.
            pushes_list.Children.Clear();
            foreach (String push in stored_push)
            {
                pushes_list.Children.Add(new Xamarin.Forms.Label { Text = push, FontSize = 14 });
            }
        }

        private void showChannels()
        {
            channels_names.Children.Clear();
            foreach (String channel in App.channels)
            {
                channels_names.Children.Add(new Xamarin.Forms.Label { Text = channel, FontSize = 18 });
            }
        }

        private void back(object sender, System.EventArgs e)
        {
            Services.NavigationService.navigate("OverviewPage");
        }

        private void refresh(object sender, System.EventArgs e)
        {
            // Channels are not redrawn here; they update on appearing or after a successful
            // registration.
            showPushes();
        }

        private void add_channel(object sender, System.EventArgs e)
        {
            String new_channel = push_entry.Text;
            register(new_channel);
        }

        private async void register(String content)
        {
            // Null and empty text get the same alert. A duplicate is found by IndexOf, an exact
            // match, so the same name with different casing counts as new.
            if (content == null)
            {
                await DisplayAlert("Errore.", "Il canale non può essere stringa vuota.", "Ok");
            }
            else if (content.Length == 0)
            {
                await DisplayAlert("Errore.", "Il canale non può essere stringa vuota.", "Ok");
            }
            else if (App.channels.IndexOf(content) < 0)
            {
                try
                {
                    App.registerNewTopic(content);
                    await DisplayAlert("Fatto.", "Il canale '" + content + "' è stato registrato.", "Ok");
                    // Runs only when registration did not throw; on an exception the error is
                    // logged and the channel list is left as it was.
                    showChannels();

                }
                catch (Exception e)
                {
                    DebugService.log(e);
                    await DisplayAlert("Errore.", "Impossibile registrare il canale fornito.", "Ok");
                }
            }
            else
            {
                await DisplayAlert("Attenzone.", "Il canale '" + content + "' è già stato registrato in passato.", "Ok");
            }
        }
    }
}
