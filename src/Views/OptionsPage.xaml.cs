/*
 * Options screen that syncs a toggle with the stored push-notification preference, saves toggle
 * changes remotely, and opens a developer page after repeated taps. Each appearance resets the tap
 * counter and resyncs the toggle.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dordanix.Services;
using dordanix.Tools;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsPage : ContentPage
    {
        static int NAV_COUNT_base = 7;
        /// <summary>
        /// Static, so every instance shares the count; OnAppearing restores it to 7.
        /// </summary>
        static int NAV_COUNT = NAV_COUNT_base;
        public OptionsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
            NAV_COUNT = NAV_COUNT_base;
            CallMeOnAppearing.doCallMeOnAppearing();
            // Detaching first keeps the assignment to IsChecked from triggering a save.
            toggle.CheckedChanged -= toggle_CheckedChanged;
            toggle.IsChecked = ContextService.push_notification_opt;
            toggle.CheckedChanged += toggle_CheckedChanged;
            
        }

        void back(object sender, EventArgs e)
        {
            NavigationService.goToPageRequest();
        }

        void go_to_push(object sender, EventArgs e)
        {
            NAV_COUNT--;
            // Starting from 7, the seventh call reaches 0 and navigates, as does each later call
            // until the next OnAppearing.
            if (NAV_COUNT <= 0)
            {
                NavigationService.navigate("DeveloperPushPage");

            }
        }

        async void handleToggle()
        {
            // Disabled and dimmed until both awaited calls finish, so the user cannot start
            // another change mid-save.
            toggle.IsEnabled = false;
            toggle.Opacity = 0.5;

            ContextService.push_notification_opt = toggle.IsChecked;
            // bool.ToString sends "True" or "False".
            await RemoteWebService.savePushNotificationOptions(toggle.IsChecked.ToString());
            await LoadingPleaseWaitPage.backgroundSilentUpdate();

            toggle.IsEnabled = true;
            toggle.Opacity = 1.0;
        }

        void toggle_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            handleToggle();
        }


    }
}
