/*
 * Shows the login screen and clears the saved session each time it appears: it empties the stored
 * token, user data and password, and drops push subscriptions and App.channels. It also wires the
 * register and recovery labels to navigation and shows the app version. The fields are prefilled
 * from the email and password held in ContextService. Pressing login asks FormsTool for an invalid
 * field name and shows an alert if there is one. Otherwise it saves the typed credentials to
 * ContextService and navigates to the loading page with the LOGIN operation.
 */
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Tools;
using Xamarin.Essentials;
using dordanix.Services;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        FormsTool ftools;

        public LoginPage()
        {
            InitializeComponent();
            // FormsTool is built over the page's top-level layout; inputsAreReady later relies on
            // it to report which field holds a bad value.
            ftools = new FormsTool(page_top_level);

            //EMAIL AND PASSWORD LAST USED SUGGESTIONS
            if (ContextService.Useremail != null) EmailCustomEntry.Text = ContextService.Useremail;
            if (ContextService.Password != null) PasswordCustomEntry.Text = ContextService.Password;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            CallMeOnAppearing.doCallMeOnAppearing();

            // This runs on every appearance, not just the first, so coming back to this page
            // always clears the saved session and push subscriptions.
            FileIoService.Write("token", "");
            FileIoService.Write("all_user_data", "");
            FileIoService.Write("password", "");
            CrossFirebasePushNotification.Current.UnsubscribeAll();
            App.channels.Clear();

            // One recognizer each, however often the page appears.
            credlab.GestureRecognizers.Clear();
            paslab.GestureRecognizers.Clear();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += (object sender, EventArgs args) => register(sender, args);
            credlab.GestureRecognizers.Add(tapGestureRecognizer);

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.NumberOfTapsRequired = 1;
            tapGestureRecognizer2.Tapped += (object sender, EventArgs args) => recovery(sender, args);
            paslab.GestureRecognizers.Add(tapGestureRecognizer2);

            //app version
            version_number.Text = "Dordanix v " + VersionTracking.CurrentVersion + " build " + VersionTracking.CurrentBuild;
        }

        //commands
        private void login_Clicked(System.Object sender, System.EventArgs e)
        {
            if (inputsAreReady())
            {
                login();
            }
        }

        private void register(System.Object sender, System.EventArgs e)
        {
            NavigationService.navigate("RegisterPage");
        }

        private void recovery(System.Object sender, System.EventArgs e)
        {
            NavigationService.navigate("PasswordRecoveryPage");
        }

        //methods
        private bool inputsAreReady()
        {
            string invalidField = ftools.getInvalidField();

            // A null, empty or whitespace result means no field was reported as invalid.
            if (!string.IsNullOrWhiteSpace(invalidField))
            {
                // The alert is not awaited, so false is returned at once and login is skipped.
                DisplayAlert("Campo errato", "Correggere il valore inserito per: " + invalidField, "Ok");
                return false;
            }

            return true;
        }

        private void login()
        {
            // The typed credentials replace the ContextService values, so the constructor prefills
            // them the next time a LoginPage is created.
            ContextService.Useremail = EmailCustomEntry.Text;
            ContextService.Password = PasswordCustomEntry.Text;

            // The operation is chosen before navigating, so it is already set when the loading
            // page is pushed.
            LoadingPleaseWaitPage.setOperation(LoadingPleaseWaitPage.LOGIN);
            NavigationService.navigate("LoadingPleaseWaitPage");
        }
    }
}
