/*
 * Start page for the logged-in user. It shows the name, the logo, an unread-message badge and one
 * tappable row per flat, plus shortcuts to messages, update, password, options, logout and
 * developer tools. The flat list and the badge are rebuilt each time the page appears. Tapping a
 * flat makes it the current location and update date. It then opens the live-reading loader, or
 * loads the eco data and opens the Explorer.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        public OverviewPage()
        {
            InitializeComponent();

            // MenuPage copies this grid's margin and columns into every menu row.
            ContextService.customGridMenuRowStyler = copy_me_for_column_definitions;

            // The tap recognizers are added once here in the constructor, not in OnAppearing, so
            // repeated visits do not stack handlers and fire an action twice.
            addTap(messages_frame, () => NavigationService.navigate("MessagesPage"));
            addTap(aggiorna_frame, () =>
            {
                LoadingPleaseWaitPage.setOperation(LoadingPleaseWaitPage.UPDATE);
                NavigationService.navigate("LoadingPleaseWaitPage");
            });
            // Sets OverviewPage as the page request, which NavTools.CloseAsync goes back to
            // through goToPageRequest.
            addTap(cambia_password_frame, () => NavigationService.navigateAndSetRequest("PasswordResetPage", "OverviewPage"));
            addTap(opzioni_frame, () => NavigationService.navigateAndSetRequest("OptionsPage", "OverviewPage"));
            addTap(logout_frame, () => NavigationService.logout());
            addTap(immobil_label, () => NavigationService.navigateAndSetRequest("DeveloperTools", "OverviewPage"));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();

            NameLabel.Text = ContextService.UserName;
            // When no image is set, the logo keeps whatever source it already had.
            if (!string.IsNullOrEmpty(ContextService.base64Image))
            {
                // A string that is not valid base64 makes FromBase64String throw a
                // FormatException. The lambda captures the decoded bytes, so each stream the image
                // source asks for is a fresh MemoryStream over the same array.
                byte[] logo = Convert.FromBase64String(ContextService.base64Image);
                logoImage.Source = ImageSource.FromStream(() => new MemoryStream(logo));
            }

            // Rebuilt on each appearance, so a renamed flat shows its new name.
            locations_layout.Children.Clear();
            foreach (LocationBean location in DataService.GetLocationBeansForUser())
            {
                locations_layout.Children.Add(buildLocationRow(location));
            }

            initUnreadCount();
        }

        /// <summary>
        /// Runs as async void, so OnAppearing does not wait for it. The badge is hidden first and
        /// stays hidden unless initMessages reports success.
        /// </summary>
        private async void initUnreadCount()
        {
            unread_count_frame.IsVisible = false;
            if (await DataService.initMessages())
            {
                // Counts the messages whose isRead is false. For example, 3 unread out of 10 shows
                // "3", while 0 keeps the frame hidden.
                int unread = ContextService.messages.FindAll(m => !m.isRead).Count;
                unread_count_label.Text = unread.ToString();
                unread_count_frame.IsVisible = unread > 0;
            }
        }

        private View buildLocationRow(LocationBean location)
        {
            var row = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // The rows are 28, 4 and 2 units high: the label, a gap, and the white separator
            // placed in row 2.
            row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(28) });
            row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
            row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });

            var label = new Label { Text = location.full_name, Style = (Style)Application.Current.Resources["MenuVoice"] };
            row.Children.Add(label, 0, 0);
            row.Children.Add(new Frame { Style = (Style)Application.Current.Resources["SeparatorFrameWhite"] }, 0, 2);

            // The whole grid takes the tap, not only the label, and each lambda captures its own
            // row's location.
            addTap(row, () => openLocation(location));
            return row;
        }

        private void openLocation(LocationBean location)
        {
            ContextService.current_location_bean = location;
            // A null updateDate is stored as empty text.
            ContextService.UpdateDate = location.updateDate ?? "";

            if (location.diretta_label.Length > 0)
            {
                DirettaLoadingPage.diretta_location_id_to_load = location.id;
                NavigationService.navigate("DirettaLoadingPage");
            }
            else
            {
                DataService.getEcoData();
                NavigationService.navigate("Explorer");
            }
        }

        private static void addTap(View target, Action action)
        {
            // The sender and event arguments are dropped, and only the given action runs.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += (sender, args) => action();
            target.GestureRecognizers.Add(tap);
        }
    }
}
