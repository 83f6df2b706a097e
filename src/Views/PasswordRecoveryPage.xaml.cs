/*
 * Lets the user request a password reset by email. The recover button validates the form through a
 * FormsTool built on the page's top-level layout, then calls the remote recovery service. The
 * tool's lockBusy flag is set for the length of the request, so both buttons ignore taps until it
 * ends. On success the page confirms and returns to login; otherwise it shows a general error.
 */
using dordanix.Services;
using dordanix.Tools;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryPage : ContentPage {

        FormsTool ftools;

        public PasswordRecoveryPage() {
            InitializeComponent();
            // FormsTool needs page_top_level, which exists only after InitializeComponent has run.
            this.ftools = new FormsTool(this.page_top_level);
        }

        private void recover_Clicked(object sender, EventArgs e) {
            if (this.ftools.lockBusy) return;
            if (this.inputsAreReady()) {
                this.reset();
            }
        }

        private void cancel_Clicked(object sender, EventArgs e) {
            if (this.ftools.lockBusy) return;
            NavigationService.navigate(nameof(LoginPage));
        }

        private bool inputsAreReady() {
            string invalidFieldLabel = this.ftools.getInvalidField();
            // A non-blank label means that field failed validation, and the label is shown to the
            // user.
            if (!string.IsNullOrWhiteSpace(invalidFieldLabel)) {
                this.DisplayAlert("Campo errato", "Correggere il valore inserito per: " + invalidFieldLabel, "Ok");
                return false;
            }
            return true;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();
        }

        private async void reset() {
            string Email = this.EmailCustomEntry.Text;
            this.ftools.lockBusy = true;
            WebResponseContent response = await RemoteWebService.passwordRecoveryAsync(Email);
            // The lock is released before any alert, so the buttons respond again once the request
            // has finished.
            this.ftools.lockBusy = false;
            if (response.valid_response) {
                await this.DisplayAlert("Fatto", "Una email per resettare la password è stata inviata all'indirizzo fornito.", "Ok");
                // Because the alert is awaited, navigation happens only after the user dismisses
                // it.
                NavigationService.navigate(nameof(LoginPage));
            }
            else {
                await this.DisplayAlert("Errore", AjaxService.GENERAL_ERROR, "Ok");
            }
        }

    }

}
