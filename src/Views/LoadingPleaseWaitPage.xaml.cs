/*
 * Shows a waiting screen that logs in and/or refreshes the user's data, then moves to another
 * page. OnAppearing reads the static operation code, set beforehand through setOperation, and
 * starts one of three async handlers. Those handlers share login and bootUserData, which call the
 * remote service, write results to disk and rebuild the in-memory data engine.
 * backgroundSilentUpdate repeats the refresh statically, without alerts, for use outside this
 * page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPleaseWaitPage : ContentPage
    {
        /// <summary>
        /// Operation codes that OnAppearing compares against operation; any other value leaves the
        /// labels untouched and starts no handler.
        /// </summary>
        public static int LOGIN = 0, UPDATE = 1, UPDATE_BACK = 2;
        /// <summary>
        /// Static, so the choice outlives any page instance: if setOperation is not called again,
        /// the next appearance repeats the last operation, which starts as LOGIN.
        /// </summary>
        private static int operation = LOGIN;

        public LoadingPleaseWaitPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the page appears, because OnAppearing reads the value only once,
        /// at that point.
        /// </summary>
        public static void setOperation(int op)
        {
            operation = op;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            CallMeOnAppearing.doCallMeOnAppearing();

            // handles the action that is going to be processed
            if (operation == LOGIN)
            {
                title_label.Text = "ATTENDI";
                sub_title_label.Text = "Stiamo sincronizzando i dati con l'ultima lettura disponibile presso il tuo impianto…";
                handleLogin();      
            }


            if (operation == UPDATE)
            {
                title_label.Text = "ATTENDI";
                sub_title_label.Text = "Stiamo sincronizzando i dati con l'ultima lettura disponibile presso il tuo impianto…";
                handleUpdateAll();
            }


            if (operation == UPDATE_BACK)
            {
                title_label.Text = "ATTENDI";
                sub_title_label.Text = "Stiamo sincronizzando i dati con l'ultima lettura disponibile presso il tuo impianto…";
                handleUpdateAllAndBack();
            }
        }

        private async void handleLogin()
        {
            // Goes to the overview only when both login and the data refresh succeeded; every
            // failure path in login has already shown its own alert before the user is sent back
            // to the login page.
            if ( await login() ) {
                NavigationService.navigate("OverviewPage");
            } else {
                NavigationService.navigate("LoginPage");
            }
        }

        private async void handleUpdateAll()
        {
             // The overview is opened whether or not the refresh succeeded; on failure,
             // bootUserData has already shown its alert.
             await bootUserData();
             NavigationService.navigate("OverviewPage");
        }

        private async void handleUpdateAllAndBack()
        {
            await bootUserData();
            NavigationService.goToPageRequest();
        }

        // attempts to login with the given credentials, if succeeds
        // then ALL the user data is loaded into memory by the function

        private async Task<bool> login()
        {
            // Its valid_response flag decides between the success path and the error path; content
            // holds the body or the error text.
            WebResponseContent response = await RemoteWebService.loginAsync();

            // if successfully logged in ...

            if (response.valid_response)
            {

                // now get and store the token
                ContextService.SessionToken = (new Models.ResponseModels.SimpleResponse()).load(response.content)[0].Replace("[", "").Replace("]","").Replace("\"","");

                // The password is stored hashed, while the token and the email are written
                // unchanged.
                FileIoService.Write("password", ContextService.hashPassword(ContextService.Password));
                FileIoService.Write("token",    ContextService.SessionToken);
                FileIoService.Write("last_valid_email", ContextService.Useremail);

                // notify the server of the channe/id binding
                await App.mainChannelRegister();

                // Warnings are suppressed because the else branch shows its own message, so a
                // failed refresh produces one alert instead of two.
                if (await bootUserData(suppress_warnings:true)) {
                    // next reboot data in memory from newest user profile data .... 
                    return true;
                } else {
                    // notify the user ... 
                    await DisplayAlert("Aggiornamento fallito", "Il login ha avuto successo, ma l'operazione di aggiornamento dei dati è fallita. Si prega di ritentare.", "Ok");
                    return false;
                }           
            }

            // failed to log in
            else
            {
                // invalid credentials maybe ... ?
                string alert_content = (response.content.Contains("401")) ?
                    "Le credenziali inserite non sono valide" : AjaxService.GENERAL_ERROR;

                await DisplayAlert("Errore", alert_content , "Ok");

                return false;
            }
        }

        // download and memorize localy
        private async Task<bool> bootUserData(bool suppress_warnings = false)
        {
            // Stores the raw body under "all_user_data" before rebuilding, so the result reported
            // is the data engine's own outcome, not just the download's.
            WebResponseContent response = await RemoteWebService.getAllUserData();

            if (response.valid_response)
            {
                // store raw content to disk
                FileIoService.Write("all_user_data", response.content);
                // restart data engine
                return DataService.initDataEngine(response.content);
            }

            // failed 
            else
            {
                // Alerts need this page instance, which is why the static backgroundSilentUpdate
                // below has none.
                if (!suppress_warnings) {
                    await DisplayAlert("Aggiornamento fallito", AjaxService.GENERAL_ERROR, "Ok");
                }                
                return false;
            }
        }

        // used to update data in background (possibly from any source page)
        public static async Task<bool> backgroundSilentUpdate()
        {
            WebResponseContent response = await RemoteWebService.getAllUserData();

            if (response.valid_response)
            {
                // store raw content to disk
                FileIoService.Write("all_user_data", response.content);
                // restart data engine
                return DataService.initDataEngine(response.content);
            }

            // Reached only when the response was invalid, so this always returns false.
            return response.valid_response;
        }
    }
}
