/*
 * Reads the device's horizontal and vertical DPI through a dependency service and divides each by
 * 160. The vertical ratio is compared with the shared threshold of 1.5 to choose between two sets
 * of sizes. doCallMeOnAppearing then writes those sizes into a page's row size, the Chart and
 * BarChart styles, and the static parameters of the bar and multi-line charts. The bar chart reads
 * its values when it draws, so this has to run before the charts are shown.
 */
using Xamarin.Forms;
using dordanix.Views;

namespace dordanix.Tools
{
    public class CallMeOnAppearing {

        public static float threshold = 1.5f;

        public static void doCallMeOnAppearing() {
            IMetrics metrics = DependencyService.Get<IMetrics>();
            double xdpi = metrics.getXdpi();
            double ydpi = metrics.getYdpi();
            // A ydpi of 240 gives 1.5, which is not below the threshold, so each choice takes its
            // second value, such as text size 43. A ydpi of 120 gives 0.75, which takes the first
            // value, such as 23.
            double Xrateo_160 = xdpi / 160;
            double Yrateo_160 = ydpi / 160;

            Detail_analisi_stagione_in_corso.row_definition_size = Yrateo_160 < threshold ? 4 : 2;
            initAssetsForScreenRes__Charts(Xrateo_160, Yrateo_160);
            initBarChartValues(Xrateo_160, Yrateo_160);
            initMiltyChartValues(Xrateo_160, Yrateo_160);
        }

        private static void initMiltyChartValues(double Xrateo_160, double Yrateo_160) {
            float lineSize = Yrateo_160 < threshold ? 11f : 27f;
            float pointSize = Yrateo_160 < threshold ? 8f : 18f;
            MultiLineChart.setParameters(lineSize, pointSize);
        }

        private static void initBarChartValues(double Xrateo_160, double Yrateo_160) {
            float text_size = Yrateo_160 < threshold ? 23 : 43;
            float separatorsize = Yrateo_160 < threshold ? 2 : 4;
            float barsep = Yrateo_160 < threshold ? 18 : 30;
            CustomBarChart.setParameters(text_size, separatorsize, barsep);
        }

        private static void initAssetsForScreenRes__Charts(double Xrateo_160, double Yrateo_160) {
            // Below the threshold, Chart gets a height of 240 * 1.5 = 360 and BarChart gets 450 *
            // 1.2 = 540. Otherwise they get 240 and 450.
            int chart_height_p = 240;
            int barchart_height_p = 450;
            (Application.Current.Resources["Chart"] as Style).Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Yrateo_160 < threshold ? chart_height_p * 1.5 : chart_height_p });
            (Application.Current.Resources["BarChart"] as Style).Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Yrateo_160 < threshold ? barchart_height_p * 1.2 : barchart_height_p });
        }
    }
}
