/*
 * Shows the condominium's current power consumption against an earlier value. When the page
 * appears, it takes the consumption list from the data service, fills the number and date labels,
 * and turns the two values into a relative change. That change picks a rainbow image and a label
 * colour, and is shown as a signed percentage. If the earlier value is zero and the current one is
 * not, the ratio is infinite, so the comparison views are hidden instead. Refresh hands control to
 * a loading page.
 */
using System;
using System.Collections.Generic;
using dordanix.Tools;
using dordanix.Models;
using dordanix.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Detail_consumo_corrente_condominio : ContentPage
	{
		public Detail_consumo_corrente_condominio ()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();
			dordanix.Tools.CallMeOnAppearing.doCallMeOnAppearing ();
			LocationLabel.Text = "IL TUO CONDOMINIO";
			double data = processConsumptionsData (dordanix.Services.DataService.GetPowerConsumptionsCond ());
			graphPic.Source = ImageSource.FromResource(getProperGraphPicResource(data));
			// Infinity comes from dividing by an earlier value of zero.
			if (double.IsInfinity (data)) {
				graphPicLabel.Text = "";
				NoConfronto.IsVisible = true;
				confronto_1.IsVisible = false;
				confronto_2.IsVisible = false;
			} else {
				graphPicLabel.Text = formatP (data) + "%";
				if (data > 0) {
					graphPicLabel.Text = "+" + graphPicLabel.Text;
				}
				// The font scales with page width; for example, width 400 gives 400 / 13.6 ≈ 29.4.
				if (Application.Current.MainPage.Width > 520) {
					graphPicLabel.FontSize = Application.Current.MainPage.Width / 17;
				} else {
					graphPicLabel.FontSize = Application.Current.MainPage.Width / 13.6;
				}
			}
		}

		private string formatP(double p){
			// Truncates toward negative infinity to two decimals of a percent; for example,
			// 0.12345 gives floor(1234.5) / 100 = 12.34.
			double d = Math.Floor (p * 10000) / 100.0;
			string s = d.ToString ();
			String s1 = s.Replace (",",".");
			// The comma is swapped only in s1 for the check, so the returned s keeps the culture's
			// separator; 12.5 is padded to 12.50, while a whole number like 10 gets no decimals.
			if (s1.Contains (".")) {
				
				//check if 2 decimal needed
				while (s1.Split (new string[]{ "." }, 200, StringSplitOptions.RemoveEmptyEntries)[1].Length < 2) {
					//add 1 zero
					s1 = s1 + "0";
					s = s + "0";
				}
			}
			return s;
		}

		private double getZero()
		{
			return 0.0;
		}

		private String getProperGraphPicResource(double current)
		{
			if (double.IsInfinity (current)) {
				graphPicLabel.TextColor = (Color)Xamarin.Forms.Application.Current.Resources ["Main"];
				return "dordanix.Assets.Images.raimbow.r_inf.png";
			}


			// The eight colours line up with the eight bands below, so mod indexes this array
			// directly.
			MyColor[] colori = { new MyColor (9, 95, 58),
				new MyColor (21, 118, 67),
				new MyColor (65, 176, 77),
				new MyColor (207, 215, 49),
				new MyColor (250, 226, 40),
				new MyColor (248, 172, 39),
				new MyColor (240, 122, 42),
				new MyColor (227, 38, 44)}; //only 8 colors here


			string s = "dordanix.Assets.Images.raimbow.r";
			int mod = 0;
			// A change of -0.1, for example, falls in band 2, so the colour is index 2 and the
			// image is r3.png.
			if (current < -.5) {
				mod = 0;
			}
			else if (-0.5 <= current && current < -0.25) {
				mod = 1;
			}
			else if (-0.25 <= current && current < -0.05) {
				mod = 2;
			}
			else if (-0.05 <= current && current < 0) {
				mod = 3;
			}
			else if (0 <= current && current < 0.05) {
				mod = 4;
			}
			else if (0.05 <= current && current < 0.25) {
				mod = 5;
			}
			else if (0.25 <= current && current < 0.5) {
				mod = 6;
			} 
			else {
				mod = 7;
			} 
			graphPicLabel.TextColor = colori [mod].asColor ();
			// The images are numbered 1 to 8, while the colours are indexed 0 to 7.
			mod++;
			return s + mod.ToString () + ".png";
		}

		private double processConsumptionsData(List<PowerConsumption> list)
		{
			// Unless the list holds exactly one entry, these values are used, giving 100 / 115 - 1
			// ≈ -0.130.
			dordanix.Models.PowerConsumption inList = new PowerConsumption();
			inList.id = 0;
			inList.values = new int[]{ 100 , 115 };
			PowerConsumption res = inList;

			if (list.Count == 1) {

				res = list [0];
			} 


			// Current over earlier minus one; for example, 115 and 100 give 0.15.
			double consumption_p = (res.values [0] *1.0) / (res.values [1] * 1.0) - 1.0;
			new_consume.Text = res.values [0].ToString();
			old_consume.Text = res.values [1].ToString();
			date_Label.Text = dordanix.Services.ContextService.getFormattedDate();

			return consumption_p;
		}


		void open_menu(object sender, System.EventArgs e){
			dordanix.Services.NavigationService.presentMenu (true);
		}


		void refresh(object sender , EventArgs e){
			//requests an update and updates the view
			LoadingPleaseWaitPage.setOperation (LoadingPleaseWaitPage.UPDATE_BACK);
			// The operation is set before navigating so the loading page reads it on arrival.
			dordanix.Services.NavigationService.navigateAndSetRequest ("LoadingPleaseWaitPage", "Detail_consumo_corrente_condominio");
		}
	}
}
