/*
 * Shows a bar chart of the condominium's historic consumption. Each time the page appears it runs
 * the shared appearing hook, sets the location label, takes the "cbar" chart from the chart
 * service, fills it with entries built from the data service's history and binds it to the chart
 * view.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Tools;
using dordanix.Models;

using Microcharts;
using Entry = Microcharts.Entry;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_consumi_storici_condominio : ContentPage
    {
        public Detail_consumi_storici_condominio()
        {
            InitializeComponent();
        }

        private void open_menu(object sender, EventArgs e)
        {
            Services.NavigationService.presentMenu(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();

            // aggiorno i dati
            LocationLabel.Text = "IL TUO CONDOMINIO";

            // The cast throws if the "cbar" chart is not a BarChart.
            Microcharts.BarChart barChart = (Microcharts.BarChart)Services.ChartService.getChart("cbar");
            // Entries are rebuilt on every appearance, so the chart reflects the current data.
            barChart.Entries = fromStoricConsumptionToEntries(Services.DataService.GetStoricCond());

            chartView.Chart = barChart;
        }

        private List<Microcharts.Entry> fromStoricConsumptionToEntries(List<StoricConsumption> consumptions)
        {
            // aggiustiamo la label
            List<LabelValue> labelValueList = new List<LabelValue>();

            foreach (StoricConsumption consumption in consumptions)
            {
                // Replaces each literal backslash-slash pair with a hyphen, so "A\/B" becomes
                // "A-B".
                labelValueList.Add(new LabelValue() {Label = consumption.Label.Replace(@"\/", "-"), value = consumption.value});
            }

            return Services.ChartService.convertListFromLabelValueToEntry(labelValueList, true);
        }
    }
}
