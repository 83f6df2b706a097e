/*
 * Each time the page appears, it rebuilds a list of labels showing the main page's size, the
 * screen DPI read from a platform IMetrics service, and each DPI divided by 160. The back handler
 * hands navigation to NavigationService.
 */
using dordanix.Services;
using dordanix.Tools;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeveloperTools : ContentPage
    {
        public DeveloperTools()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();
            // The rows of an earlier appearance are removed first.
            target.Children.Clear();
            initTarget();
        }

        void initTarget()
        {
            // The platform implementation comes from DependencyService, and each value is read
            // again on every appearance.
            var metrics = DependencyService.Get<IMetrics>();

            double dpiX = metrics.getXdpi();
            double dpiY = metrics.getYdpi();

            // Each ratio is the DPI divided by 160, so a DPI of 320 gives 2 and 240 gives 1.5.
            double x = dpiX / 160;
            double y = dpiY / 160;

            // The size comes from the application's main page, not from this page.
            double width = Application.Current.MainPage.Width;
            double height = Application.Current.MainPage.Height;

            addVoice("Width  (px): " + width.ToString());
            addVoice("Height (px): " + height.ToString());
             addVoice("DPI X: " + dpiX.ToString());
             addVoice("DPI Y: " + dpiY.ToString());
             addVoice("X rateo: " + x.ToString());
             addVoice("Y rateo: " + y.ToString());
            
        }

        void addVoice(string voice)
        {

             // Each value becomes one Label using the page resource keyed "voice", and labels are
             // added to target in call order.
             Label label = new Label
             {
                 Text = voice,
                 Style = (Style)Resources["voice"]

             };

             target.Children.Add(label);
         }
        //event on back click
        public void back(object sender, EventArgs e)
        {
            NavigationService.goToPageRequest();
        }
    }
}
