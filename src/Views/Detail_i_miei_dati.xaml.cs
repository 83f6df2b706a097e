/*
 * Shows the stored details of the current location and lets the user rename it. On each appearance
 * the page loads location info from DataService and fills its labels, showing a dash for missing
 * values. Saving sends the new name to RemoteWebService. Only when the reply is valid does it
 * update the shared context, the header, the menu title and the local data file.
 */
using System;
using dordanix.Models;
using dordanix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_i_miei_dati : ContentPage
    {

        /// <summary>
        /// Set only when OnAppearing gets exactly one location; Button_Clicked takes the id for the
        /// rename request from it.
        /// </summary>
        private LocationInfo current_location_info;

        public Detail_i_miei_dati()
        {
            InitializeComponent();
        }

        void open_menu(object sender, EventArgs e) {
            NavigationService.presentMenu(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Tools.CallMeOnAppearing.doCallMeOnAppearing();

            // The header gets the name shortened by App.handleLongTitle to the ellipsis limit,
            // while the editable field below keeps the full name.
            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
            nome_locazione.Text = ContextService.current_location_bean.full_name;
            nome_locazione.TextColor = (Color)Application.Current.Resources["OpaqueBackground"];
            System.Collections.Generic.List<LocationInfo> locations = DataService.GetLocationsInfos();
            // Zero locations and several locations are both treated as a load failure; the alert
            // is not awaited and the detail labels keep whatever they showed before.
            if(locations.Count != 1) {
                DisplayAlert("Errore", "Non è stato possibile caricare i dati di questa locazione", "Ok");
            } else {
                current_location_info = locations[0];
                Condominio.Text = dashIfEmpty(current_location_info.condominio);
                Indirizzo.Text = dashIfEmpty(current_location_info.indirizzo);
                Civico.Text = dashIfEmpty(current_location_info.civico);
                Citta.Text = dashIfEmpty(current_location_info.citta);
                Interno.Text = dashIfEmpty(current_location_info.interno);
                Piano.Text = dashIfEmpty(current_location_info.piano);
                Scala.Text = dashIfEmpty(current_location_info.scala);
                Inquilino.Text = dashIfEmpty(current_location_info.inquilino);
                Proprietario.Text = dashIfEmpty(current_location_info.proprietario);
            }
        }

        /// <summary>
        /// Only null or "" become "-"; a whitespace-only value such as " " is returned unchanged.
        /// </summary>
        String dashIfEmpty(String input) {
            if(String.IsNullOrEmpty(input)) {
                return "-";
            } else {
                return input;
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Blank or whitespace-only names are rejected before any remote call is made.
            if(String.IsNullOrWhiteSpace(nome_locazione.Text)) {
                await DisplayAlert("Campo non valido.", "Inerite un valore valido per procedere con il salvataggio.", "Ok");
            } else {
                WebResponseContent update_name_result = await RemoteWebService.updateLocationName(nome_locazione.Text, current_location_info.id, ContextService.Useremail);
                if(update_name_result.valid_response) {
                    // The old name must be read before it is overwritten, because replaceInFile
                    // uses it to find the text to replace in "all_user_data".
                    string old_name = ContextService.current_location_bean.full_name;
                    ContextService.current_location_bean.full_name = nome_locazione.Text;
                    LocationLabel.Text = nome_locazione.Text;
                    NavigationService.setMenuTitle(nome_locazione.Text);
                    FileIoService.replaceInFile("all_user_data", old_name, nome_locazione.Text);
                    await DisplayAlert("Salvataggio completato", "Il campo è stato aggiornato correttamente.", "Ok");
                } else {
                    await DisplayAlert("Salvataggio fallito", AjaxService.GENERAL_ERROR, "Ok");
                }
            }
        }
    }
}
