// Stand-in for Microcharts.Forms' ChartView: the Xamarin.Forms view that shows a chart. No renderer draws it
// here; whoever shows the view draws Chart with Chart.Draw(canvas, width, height).
using Xamarin.Forms;

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty =
            BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }
}
