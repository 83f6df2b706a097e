/*
 * Page that creates and binds its own view model, loads its data on appearing and on refresh, and
 * passes menu and back navigation to the platform's INavTools service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dordanix.Tools;
using dordanix.ViewModels;
using dordanix.Interfaces;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_analisi_stagione_in_corso : ContentPage
    {
        public static int row_definition_size;
        public static string remote_navigation_Label = "";

        Analisi_stagionale_in_corso ViewModel;


        public Detail_analisi_stagione_in_corso()
        {
            InitializeComponent();

            ViewModel = new Analisi_stagionale_in_corso();
            BindingContext = ViewModel;

        }

        async protected override void OnAppearing()
        {

            // Top margin is derived from chartView's current height, with 10 passed to
            // Values.GetPercent, then recomputed after the load, when the height is read again.
            GridContainer.Margin = new Thickness(0, Values.GetPercent((int)chartView.Height, 10), 0, 0);

            await ViewModel.LoadItems();

            GridContainer.Margin = new Thickness(0, Values.GetPercent((int)chartView.Height, 10), 0, 0);

            return;


        }

        async void open_menu(object s, EventArgs e)
        {

            INavTools navTools = DependencyService.Get<INavTools>();

            // Passes this page's type so the menu knows which page opened it.
            await navTools.OpenMainMenuAsync(typeof(Detail_analisi_stagione_in_corso));

            return;
        }

        /// <summary>
        /// Repeats the OnAppearing sequence on demand.
        /// </summary>
        async void refresh(object s, EventArgs e)
        {

            GridContainer.Margin = new Thickness(0, Values.GetPercent((int)chartView.Height, 10), 0, 0);

            await ViewModel.LoadItems();

            GridContainer.Margin = new Thickness(0, Values.GetPercent((int)chartView.Height, 10), 0, 0);

            return;
        }

        protected override bool OnBackButtonPressed()
        {
            INavTools navTools = DependencyService.Get<INavTools>();
            navTools.CloseAsync();
            // Returning true stops the default back navigation; CloseAsync is called without
            // awaiting its result.
            return true;
        }
    }
}
