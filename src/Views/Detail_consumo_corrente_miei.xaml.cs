/*
 * Shows how the current consumption compares with the previous one. Each time the page appears, it
 * reads the consumption list, turns it into a relative change, picks a coloured graph image and
 * label colour for the band that change falls in, and writes the change as a signed percentage.
 * The refresh handler sends the user to the loading page, with this page as the target.
 */
using System;
using dordanix.Models;
using dordanix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_consumo_corrente_miei : ContentPage
    {
        public Detail_consumo_corrente_miei()
        {
            InitializeComponent();
        }

        void open_menu(object sender, EventArgs e)
        {
            NavigationService.presentMenu(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Tools.CallMeOnAppearing.doCallMeOnAppearing();
            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
            // The change is computed first because both the image choice and the label text depend
            // on it. getProperGraphPicResource also sets the label colour as a side effect.
            double current = processConsumptionsData(DataService.GetPowerConsumptionsMiei());
            graphPic.Source = ImageSource.FromResource(getProperGraphPicResource(current));
            // An infinite change hides both comparison views and shows NoConfronto instead of a
            // percentage.
            if (double.IsInfinity(current))
            {
                graphPicLabel.Text = "";
                NoConfronto.IsVisible = true;
                confronto_1.IsVisible = false;
                confronto_2.IsVisible = false;
            }
            else
            {
                graphPicLabel.Text = formatP(current) + "%";
                if (current > 0)
                {
                    graphPicLabel.Text = "+"+graphPicLabel.Text;
                }
                // Font size scales with page width, for example a 360-wide page gives 360 / 13.6 ≈
                // 26.5.
                if (Application.Current.MainPage.Width > 520)
                {
                    graphPicLabel.FontSize = Application.Current.MainPage.Width / 17;
                }
                else
                {
                    graphPicLabel.FontSize = Application.Current.MainPage.Width / 13.6;
                }
            }
        }

        private string formatP(double p)
        {
            // Truncates the fraction toward negative infinity at two percent decimals, so -0.1304
            // gives floor(-1304.3) / 100 = -13.05.
            string formatted = (Math.Floor(p * 10000) / 100).ToString();
            // Comma separators are normalised only for the check; the returned text keeps the
            // culture's separator.
            string with_point = formatted.Replace(",", ".");
            if (with_point.Contains("."))
            {
                // Pads one-decimal values, so 12.5 becomes 12.50. Whole numbers such as 10 have no
                // separator and stay unpadded.
                while (with_point.Split(new string[] { "." }, 200, StringSplitOptions.RemoveEmptyEntries)[1].Length < 2)
                {
                    with_point += "0";
                    formatted += "0";
                }
            }
            return formatted;
        }

        private string getProperGraphPicResource(double current)
        {
            if (double.IsInfinity(current))
            {
                graphPicLabel.TextColor = (Color)Application.Current.Resources["Main"];
                return "dordanix.Assets.Images.raimbow.r_inf.png";
            }
            // Eight colours, one per band below, from dark green for the largest drop to red for
            // the largest rise.
            Tools.MyColor[] my_colors = {new Tools.MyColor(9, 95, 58), new Tools.MyColor(21, 118, 67), new Tools.MyColor(65, 176, 77),
                new Tools.MyColor(207, 215, 49), new Tools.MyColor(250, 226, 40), new Tools.MyColor(248, 172, 39), new Tools.MyColor(240, 122, 42),
                new Tools.MyColor(227, 38, 44)
            };
            string resource = "dordanix.Assets.Images.raimbow.r";
            int n;
            if (current < -0.5)
            {
                n = 0;
            }
            else if (-0.5 <= current && current < -0.25)
            {
                n = 1;
            }
            else if (-0.25 <= current && current < -0.05)
            {
                n = 2;
            }
            else if (-0.05 <= current && current < 0)
            {
                n = 3;
            }
            else if (0 <= current && current < 0.05)
            {
                n = 4;
            }
            else if (0.05 <= current && current < 0.25)
            {
                n = 5;
            }
            else if (0.25 <= current && current < 0.5)
            {
                n = 6;
            }
            else
            {
                n = 7;
            }
            graphPicLabel.TextColor = my_colors[n].asColor();
            // Bands are 0-based, but the image names run from r1 to r8.
            n += 1;
            return resource + n.ToString() + ".png";
        }

        private double processConsumptionsData(System.Collections.Generic.List<PowerConsumption> list)
        {
            PowerConsumption one_consume = new PowerConsumption();
            one_consume.id = 0;
            one_consume.values = new int[2] { 100, 115 };
            // Only a list with exactly one entry is used. Any other count keeps the 100 against
            // 115 default.
            if (list.Count == 1)
            {
                one_consume = list[0];
            }
            // values[0] is the new reading and values[1] the old one. The default gives 100 / 115
            // - 1 ≈ -0.130, which falls in band 2 and image r3. An old value of zero with a
            // non-zero new value gives infinity.
            double diff = (one_consume.values[0] *1.0)/(one_consume.values[1]*1.0) - 1;
            new_consume.Text = one_consume.values[0].ToString();
            old_consume.Text = one_consume.values[1].ToString();
            date_Label.Text = ContextService.getFormattedDate();
            return diff;
        }
        
        void refresh(object sender, EventArgs args)
        {
            // The operation must be set before navigating so that the loading page knows to come
            // back here.
            LoadingPleaseWaitPage.setOperation(LoadingPleaseWaitPage.UPDATE_BACK);
            NavigationService.navigateAndSetRequest("LoadingPleaseWaitPage", "Detail_consumo_corrente_miei");
        }
    }
}
