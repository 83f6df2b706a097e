/*
 * Lets the user change their password. A button tap passes a busy guard, field validation by the
 * form tool, a check of the old password against the locally stored one, and a check that the two
 * new entries are equal, before the remote reset is called. On success the user is logged out so
 * they must sign in again; any other response shows a general error.
 */
using System;
using dordanix.Tools;
using dordanix.Services;
using dordanix.Tools.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
    
namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordResetPage : ContentPage
    {
        /// <summary>
        /// Form helper whose lockBusy flag blocks repeat submissions while a reset request is in
        /// flight.
        /// </summary>
        private FormsTool ftools;
        public PasswordResetPage()
        {
            InitializeComponent();
            this.ftools = new FormsTool(null);
        }

        protected override void OnAppearing()
        {
             base.OnAppearing();
             CallMeOnAppearing.doCallMeOnAppearing();
        }
        private void back(object sender, EventArgs e)
        {
             NavigationService.goToPageRequest();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Taps that arrive while a request is running are ignored.
            if (this.ftools.lockBusy) return;

            if (this.inputsAreReady()) {
                // The old password is checked against the value stored under the "password" key
                // before any network call is made.
                if (!ContextService.passwordMatches(FileIoService.Read("password"), this.PasswordCustomEntry.Text)) {
                    DisplayAlert("Attenzione", "La vecchia password non è valida.", "Ok");
                } else if (this.PasswordCustomEntryNew1.Text != this.PasswordCustomEntryNew2.Text) {
                    DisplayAlert("Attenzione", "Le due password devono coincidere.", "Ok");
                } else {
                    this.reset();
                }
            }   
        }


        private bool inputsAreReady()
        {
            // A non-blank result names the field that failed validation; a blank result means the
            // inputs can be submitted.
            string invalid_field = this.ftools.getInvalidField();
            if (!string.IsNullOrWhiteSpace(invalid_field)) {
                DisplayAlert("Campo errato", "Il valore inserito per '" + invalid_field + "' non è valido.", "Ok");
                return false;
            }
            return true;
        }

        private async void reset()
        {
            string password = this.PasswordCustomEntry.Text;
            string new_password = this.PasswordCustomEntryNew1.Text;

            // Set before the await and cleared after it, so Button_Clicked drops taps during the
            // request.
            this.ftools.lockBusy = true;
            WebResponseContent response = await RemoteWebService.passwordResetAsync(password, new_password);
            this.ftools.lockBusy = false;

            if (response.valid_response) {
               await DisplayAlert("Reset password completato", "Esegui nuovamente il login per accedere al sistema.", "Ok");
               // Logout runs after the awaited alert, so navigation waits until the user dismisses
               // the message.
               NavigationService.logout();
            } else {
                await DisplayAlert("Errore", AjaxService.GENERAL_ERROR, "Ok");
            }
        }
    }
}
