/*
 * Each time the page appears, it shows a loading caption and the current location's shortened
 * name, then starts the live-data load for the location id held in a static field. On success it
 * navigates to "Explorer"; on failure it shows an alert and navigates to "OverviewPage".
 */
using System;
using Microcharts;
using SkiaSharp;

using Microcharts.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.FirebasePushNotification;
using dordanix.Services;
using dordanix.Tools;

namespace dordanix.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DirettaLoadingPage : ContentPage
	{
		/// <summary>
		/// While false, initDiretta skips the single-call branch and always uses initDirettaSteps.
		/// </summary>
		private static bool SINGLE_API_CALL = false;
		/// <summary>
		/// Callers must set this before the page appears; at -1, initDiretta does nothing and the
		/// page stays on its loading text.
		/// </summary>
		public static int diretta_location_id_to_load = -1;

		public DirettaLoadingPage()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{	
			base.OnAppearing();

			Tools.CallMeOnAppearing.doCallMeOnAppearing();

			LegendDateLabel.Text = "Caricamento dati";
			LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
			
			initDiretta();
		}
		

		/// <summary>
		/// async void, so OnAppearing returns without awaiting the load.
		/// </summary>
		private async void initDiretta() {
			if (diretta_location_id_to_load!=-1) {
				if (SINGLE_API_CALL) {
					bool isError = await DataService.initDirettaAll(diretta_location_id_to_load);

					if (isError) {
						await DisplayAlert ("Caricamento fallito", "Non è stato possibile ottenere i dati in diretta. Si prega di ritentare.", "Ok");
						NavigationService.navigate("OverviewPage");
					} else {
						NavigationService.navigate("Explorer");
					}

					return;
				} 

				bool isError2 = await DataService.initDirettaSteps (diretta_location_id_to_load);

				if (isError2) {
					await DisplayAlert ("Caricamento fallito", "Non è stato possibile ottenere i dati in diretta. Si prega di ritentare.", "Ok");
					NavigationService.navigate("OverviewPage");
				} else {
					NavigationService.navigate("Explorer");
				}
					
			}
		}
	}
}
