/*
 * Each time the page appears, it runs shared appearing logic, shows the current location's name
 * with ellipsis-length handling, and fills a bar chart with historical consumption data.
 */
using Microcharts;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_consumi_storici_miei : ContentPage
    {
        public Detail_consumi_storici_miei()
        {
            InitializeComponent();
        }

        private void open_menu(object sender, System.EventArgs e)
        {
            NavigationService.presentMenu(true);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();
            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
            // The explicit cast throws InvalidCastException if the "cbar" chart is not a BarChart.
            BarChart chart = (BarChart)ChartService.getChart("cbar");
            // The entries are rebuilt on every appearance, so the chart reflects the latest data
            // each time the page is shown.
            chart.Entries = fromStoricConsumptionToEntries(DataService.GetStoricMiei());
            chartView.Chart = chart;

        }

        private List<Microcharts.Entry> fromStoricConsumptionToEntries(List<StoricConsumption> consumptions)
        {
            List<LabelValue> results = new List<LabelValue>();
            foreach (StoricConsumption storic_consumption in consumptions)
            {
                results.Add(new LabelValue()
                {
                    Label = storic_consumption.Label.Replace("\\/", "-"),
                    value = storic_consumption.value  
                });
            }
            return ChartService.convertListFromLabelValueToEntry(results, true);
        }
    }
}
