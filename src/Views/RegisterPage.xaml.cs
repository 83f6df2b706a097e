/*
 * Runs the registration form: the register button checks the fields through a FormsTool and sends
 * the six entry values to the remote registration service. The first three parts of the reply give
 * a flag, an alert title and a message. The flag decides whether the user goes to the
 * radiator-code page, with the entered values handed over first, or back to login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;
using dordanix.Models.ResponseModels;

namespace dordanix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterPage : ContentPage
	{
		FormsTool ftools;

		public RegisterPage()
		{
			InitializeComponent();
			ftools = new FormsTool(page_top_level);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Tools.CallMeOnAppearing.doCallMeOnAppearing();
		}

		void register_Clicked(object sender, EventArgs e)
		{
			// Taps are ignored while a request is pending, so a second tap cannot send a duplicate
			// registration.
			if (this.ftools.lockBusy)
					return;

			if(inputsAreReady())
			{
				register();
			}
		}

		void cancel_Clicked(object sender, EventArgs e)
		{
			if (this.ftools.lockBusy)
					return;

			NavigationService.navigate("LoginPage");
		}

		private bool inputsAreReady()
		{
			// A non-blank result names a field that failed validation; a null or blank result lets
			// registration proceed.
			string invalid_field = ftools.getInvalidField();

			if(!String.IsNullOrWhiteSpace(invalid_field))
			{
				DisplayAlert("Campo errato", "Il valore inserito per '"+invalid_field+"' non è valido.", "Ok");

				return false;
			}

			return true;
		}

		private async void register()
		{
			string email = EmailCustomEntry.Text;
			string name = NameCustomEntry.Text;
			string surname = SurnameCustomEntry.Text;
			string phone = PhoneNumberCustomEntry.Text;
			string fiscalcode = FiscalCodeCustomEntry.Text;
			string devcode = DevCodeCustomEntry.Text;

			// Set before awaiting so both buttons drop taps until the reply arrives; it is cleared
			// before any alert is shown.
			this.ftools.lockBusy = true;
			WebResponseContent response = await RemoteWebService.registerAsync(email, name, surname, phone, fiscalcode, devcode);
			this.ftools.lockBusy = false;

			if (response.valid_response)
			{
				List<string> res = new SimpleResponse().loadAndSplit(response.content);
				foreach (var i in res)
				{
					DebugService.log(i);
				}

				// With fewer than three parts there is no flag, title and message, so the user
				// returns to login.
				if(res.Count < 3)
				{
					await DisplayAlert("Risposta incompleta", "Il server ha dato una risposta parziale. Contattate il supporto se il problema persiste.", "Ok");
					NavigationService.navigate("LoginPage");

					return;
				}

				// Only the exact string "1" selects the radiator-code step: parts ["1", t, m] lead
				// to RegisterRadPage, while ["0", t, m] lead to login.
				bool needs_radiator_code = (res[0] == "1");
				string title = res[1];
				string message = res[2];

				await DisplayAlert(title, message, "Ok");

				if(needs_radiator_code)
				{
					RegisterRadPage.setClonedParams(email, name, surname, phone, fiscalcode, devcode);
					NavigationService.navigate("RegisterRadPage");
				}
				else
				{
					NavigationService.navigate("LoginPage");
				}
			}
			else
			{
				await DisplayAlert("Registrazione fallita", AjaxService.GENERAL_ERROR, "Ok");
			}
		}

		void show_devcode_image(System.Object sender, System.EventArgs e)
		{
			// Each tap flips the image between shown and hidden.
			matricola_image.IsVisible = !matricola_image.IsVisible;
		}
	}
}
