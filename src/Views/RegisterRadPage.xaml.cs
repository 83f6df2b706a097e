using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Services;
using dordanix.Models.ResponseModels;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterRadPage : ContentPage
    {
        //custom properties
        Tools.FormsTool ftools;

        /// <summary>
        /// Static, so values passed to setClonedParams before this page is created are what
        /// registerRad sends; they stay until the next call overwrites them.
        /// </summary>
        private static string email = "";
        private static string name = "";
        private static string surname = "";
        private static string phone = "";
        private static string fiscalcode = "";
        private static string devcode = "";

        //public methods
        public static void setClonedParams(string email_, string name_, string surname_, string phone_, string fiscalcode_, string devcode_)
        {
            email = email_;
            name = name_;
            surname = surname_;
            phone = phone_;
            fiscalcode = fiscalcode_;
            devcode = devcode_;
        }//end method

        //constructor
        public RegisterRadPage()
        {
            //initialize components
            InitializeComponent();

            //intialize custom tools
            ftools = new Tools.FormsTool(page_top_level);
        }//end constructor

        //event handlers
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Tools.CallMeOnAppearing.doCallMeOnAppearing();
        }//end event

        private void register_Clicked(object sender, EventArgs e)
        {
            if (ftools.lockBusy) return;
            if (inputsAreReady())
            {
                registerRad();
            }//end if
        }//end event

        private void cancel_Clicked(object sender, EventArgs e)
        {
            testUserWantsToLeave();
        }//end event

        private async void testUserWantsToLeave()
        {
            if (ftools.lockBusy) return;
            bool exit_ = await DisplayAlert("Annullare l'inserimento?", "Se uscirai da questa pagina, dovrai reinserire tutti i dati per completare la registrazione.", "Esci", "Annulla");
            if (exit_)
            {
                NavigationService.navigate("LoginPage");
            }//end if
        }//end test

        private bool inputsAreReady()
        {
            //check form
            string invalid_field = ftools.getInvalidField();
            if (!string.IsNullOrWhiteSpace(invalid_field))
            {
                // Not awaited, so false returns at once and the alert shows on its own.
                DisplayAlert("Campo errato", "Il valore inserito per '" + invalid_field + "' non è valido.", "Ok");
                return false;
            }//end if
            return true;
        }//end method

        private async void registerRad()
        {
            string radcode = RadCodeEntry.Text;
            // Set before the await so register_Clicked and testUserWantsToLeave ignore taps while
            // the request is in flight, preventing a duplicate registration.
            ftools.lockBusy = true;
            
            WebResponseContent response = await RemoteWebService.registerRadAsync(email, name, surname, phone, fiscalcode, radcode, devcode);
            // Cleared as soon as the reply arrives, before any alert, so a failed attempt leaves
            // the form usable for a retry.
            ftools.lockBusy = false;
            if (response.valid_response)
            {
                List<string> resp = new SimpleResponse().loadAndSplit(response.content);
                // Reply fields are positional: flag, title, message. Fewer than three means the
                // reply cannot be shown, but the user still goes to login below.
                if (resp.Count >= 3)
                {
                    // Both are shown the same way; a rejection keeps the user here, with the data
                    // entered, to retry.
                    bool positive_response = (resp[0] == "1");
                    string title_    = resp[1];
                    string message_  = resp[2];
                    await DisplayAlert(title_, message_, "Ok");
                    if (!positive_response) return;
                }//end if
                else
                {
                    await DisplayAlert("Risposta incompleta", "Il server ha dato una risposta parziale. Contattate il supporto se il problema persiste.", "Ok");
                }//end if
                // A success or an incomplete reply ends registration here; a rejection or a
                // transport failure keeps the user on this page.
                NavigationService.navigate("LoginPage");
            }
            else
            {
                await DisplayAlert("Registrazione fallita", AjaxService.GENERAL_ERROR, "Ok");
            }//end if
        }//end register
    }//end class
}//end namespace
