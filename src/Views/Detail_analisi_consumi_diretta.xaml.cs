/*
 * Shows, for the current location, a list of consumption comparison cards for one period picked
 * from a row of four buttons. The picked period lives in a static field, so it survives new
 * instances of the page and later visits. Each appearance and each click runs resetPage, which
 * rebuilds the buttons, clears the cards and, if ContextService.diretta_data.SecondPageData is
 * empty, first awaits DataService.initDirettaStep_2 for the location. Entries whose button_name
 * matches the period become cards. Each card has a rainbow image and a coloured percent label,
 * picked by the same seven thresholds in two separate methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dordanix.Services;
using dordanix.Models;
using dordanix.Tools;

namespace dordanix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Detail_analisi_consumi_diretta : ContentPage
	{
	    /// <summary>
	    /// The order sets each button's grid column, and the first entry is the default period;
	    /// labels are lowercased on the buttons, so every match against them lowercases both sides.
	    /// </summary>
	    static List<string> buttons = new List<string>
	    {
	        "Ultimo Mese", "Ultimi 3 Mesi", "Ultimo Anno", "Inizio Stagione"
	    };

	    /// <summary>
	    /// Holds the default in its original case until a click replaces it with lowercased button
	    /// text, which is why each comparison calls ToLower.
	    /// </summary>
	    static string targetButton = buttons[0];

		public Detail_analisi_consumi_diretta()
		{
			InitializeComponent ();
		}

	    private void open_menu(object sender, EventArgs e)
	    {
	        NavigationService.presentMenu(true);
	    }

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();

	        CallMeOnAppearing.doCallMeOnAppearing();

	        LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
	        date_Label.Text = ContextService.getFormattedDate();

	        // resetPage is async void and not awaited, so OnAppearing returns before any data load
	        // ends.
	        resetPage();
	    }

	    private void initButtons()
	    {
	        // All buttons are rebuilt on every reset so that only the one matching targetButton
	        // gets the selButtonSelected style.
	        if (buttons_holder.Children.Count != 0)
	            buttons_holder.Children.Clear();

	        foreach (var b in buttons)
	        {
	            // IndexOf yields columns 0 to 3 because the four labels are distinct.
	            buttons_holder.Children.Add(getNewButton(b, buttons.IndexOf(b)));
	        }
	    }

	    private Button getNewButton(string label, int column)
	    {
	        Button res = new Button() { Text = label.ToLower() };
	        res.Style = label.ToLower() == targetButton.ToLower() ? (Style)Resources["selButtonSelected"] : (Style)Resources["selButton"];

	        Grid.SetRow(res, 0);
	        Grid.SetColumn(res, column);

	        res.Clicked += (sender, args) => {
	            buttonClicked(sender, args);
	        };

	        return res;
	    }

	    private void buttonClicked(object sender, EventArgs e)
	    {
	        // The text was lowercased at creation; lowering again keeps targetButton in the form
	        // the comparisons expect.
	        targetButton = ((Button)sender).Text.ToLower();

	        resetPage();
	    }

	    /// <summary>
	    /// Buttons and chart clearing run before the data check, so even a call that returns early
	    /// during a load still shows the new highlight and an empty chart area.
	    /// </summary>
	    private async void resetPage()
	    {
	        initButtons();

	        if (charts_holder.Children.Count != 0)
	            charts_holder.Children.Clear();

            List<DirettaPowerData> page_data = ContextService.diretta_data.SecondPageData;

            if (page_data.Count == 0)
            {
                // A load under way draws the period chosen last when it ends.
                if (load_spinner.IsVisible) return;
                // The spinner's visibility doubles as the in-progress flag tested just above.
                load_spinner.IsVisible = true;
                await DataService.initDirettaStep_2(ContextService.current_location_bean.id);
                load_spinner.IsVisible = false;
            }

	        foreach (var c in page_data)
	        {
	            // An entry matches when its button_name equals the selected period, ignoring case.
	            if (c.button_name.ToLower() == targetButton.ToLower())
	            {
                    // The row is the entry's index in the whole list, not among matches, so rows
                    // belonging to other periods get no child in charts_holder.
                    appendPowerChart(c.name, c.old_value, c.new_value, toDouble(c.percent), page_data.IndexOf(c));
                }
	        }
	    }


	    /// <summary>
	    /// Parses a percent string by hand: null, empty or the literal "null" give 0; "12.5" splits
	    /// into 12 and "0.5" for 12.5; "7" gives 7.
	    /// </summary>
	    private double toDouble(string str)
	    {
	        if (string.IsNullOrEmpty(str) || str == "null")
	            return 0;

	        string[] dec = str.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

	        if (dec.Length > 1)
	        {
	            int int_part = int.Parse(dec[0]);
	            // Invariant culture makes the rebuilt "0.xxx" parse with a dot on any device
	            // culture.
	            double dec_part = double.Parse("0." + dec[1], CultureInfo.InvariantCulture);

	            // The fraction is subtracted for negatives: "-3.25" gives -3 - 0.25 = -3.25, and
	            // "-0.5" gives 0 - 0.5 because int.Parse("-0") is 0.
	            if (dec[0].StartsWith("-"))
	                return int_part - dec_part;

                return int_part + dec_part;
	        }
	        else
	            return int.Parse(dec[0]);
	    }

	    private void appendPowerChart(string name, string old, string curr, double percent, int index)
	    {
	        var element = buildChartView(name, curr, old, percent);

	        Grid.SetRow(element, index);
	        Grid.SetColumn(element, 0);

	        charts_holder.Children.Add(element);
	    }


	    /// <summary>
	    /// Sets text, colour and font size of the percent label drawn over a card's image; an empty
	    /// text afterwards is the signal buildChartView checks.
	    /// </summary>
	    private void fixGraphPicLabel(Label target, double current)
	    {
	        MyColor[] colors = new MyColor[]{
	            new MyColor(9, 95, 58),
	            new MyColor(21, 118, 67),
	            new MyColor(65, 176, 77),
                new MyColor(207, 215, 49),
                new MyColor(250, 226, 40),
                new MyColor(248, 172, 39),
                new MyColor(240, 122, 42),
                new MyColor(227, 38, 44)
	        };

	        //devo fare '[i-1, i)'
	        int target_color;

	        // Half-open bands [lower, upper): below -0.5 is 0, -0.5 up to -0.25 is 1, and so on up
	        // to 0.5 and above as 7; e.g. 0.1 falls in [0.05, 0.25) and gets colour 5.
	        // getProperGraphPicResource repeats these bounds, so image and colour only agree while
	        // both are changed together.
	        if (current < -0.5)
	            target_color = 0;
	        else if (-0.5 <= current && current < -0.25)
	            target_color = 1;
	        else if (-0.25 <= current && current < -0.05)
	            target_color = 2;

	        else if (-0.05 <= current && current < 0)
	            target_color = 3;
	        else if (0 <= current && current < 0.05)
	            target_color = 4;

	        else if (0.05 <= current && current < 0.25)
	            target_color = 5;
	        else if (0.25 <= current && current < 0.5)
	            target_color = 6;

	        else
	            target_color = 7;

	        target.TextColor = colors[target_color].asColor();

	        // Zero or infinite percent leaves the label empty in the Main colour, overriding the
	        // band colour set above.
	        if (Double.IsInfinity(current) || current == 0)
	        {
                target.Text = "";
	            target.TextColor = (Color)Application.Current.Resources["Main"];
                return;
	        }

	        target.Text = formatP(current) + "%";

	        // Only positives get a sign added; negatives already carry "-" from formatP.
	        if (current > 0)
	            target.Text = "+" + target.Text;

	        // Font scales with page width: 680 gives 680/17 = 40, 408 gives 408/13.6 = 30.
	        if (Application.Current.MainPage.Width > 520)
	            target.FontSize = Application.Current.MainPage.Width / 17;
	        else
	            target.FontSize = Application.Current.MainPage.Width / 13.6;
	    }

	    /// <summary>
	    /// Builds one card: name in row 0, image with overlaid label in row 1, and in row 2 either
	    /// the current and previous values or a not-available message.
	    /// </summary>
	    private Grid buildChartView(string name, string new_val, string old_val, double p)
	    {
	        var res = new Grid()
	        {
	            RowSpacing = 0,
	            ColumnSpacing = 0,
	            RowDefinitions = copy_me_for_row_and_column_definitions.RowDefinitions
	        };

            Label blue_name_label = new Label() { Text = name };
            blue_name_label.Style = (Style)Application.Current.Resources["DirettaChartName"];

            Image graph_pic = new Image()
	        {
	            Source = ImageSource.FromResource(getProperGraphPicResource(p)),
	            Aspect = Aspect.AspectFill
	        };

	        Label graph_pic_label = new Label()
	        {
                Style = (Style)Application.Current.Resources["GraphPicLabelWithMargin"]
	        };

	        // Must run before the Text check below, since that check reads the text this call
	        // sets.
	        fixGraphPicLabel(graph_pic_label, p);

	        //inner grid for consumes
	        var consumes_grid = new Grid() {
	            RowSpacing = 0,
	            ColumnSpacing = 0,
	        };


	        Grid.SetRow(blue_name_label, 0);
	        Grid.SetColumn(blue_name_label, 0);

	        Grid.SetRow(graph_pic, 1);
	        Grid.SetColumn(graph_pic, 0);

	        // The label shares row 1 with the image, so it is drawn on top of it.
	        Grid.SetRow(graph_pic_label, 1);
	        Grid.SetColumn(graph_pic_label, 0);

	        Grid.SetRow(consumes_grid, 2);
	        Grid.SetColumn(consumes_grid, 0);

            res.Children.Add(blue_name_label);
	        res.Children.Add(graph_pic);
	        res.Children.Add(graph_pic_label);
	        res.Children.Add(consumes_grid);

            // Empty text means the percent was zero or infinite.
            if (graph_pic_label.Text == "")
            {
                //print "Confronto non disponibile"
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 45 });
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 2 });

                Label not_available_label = new Label() { Text = "Confronto non disponibile" };
                not_available_label.Style = (Style)Application.Current.Resources["NotAvailContronto"];

                Grid.SetRow(not_available_label, 0);
                Grid.SetColumn(not_available_label, 0);

                // Hidden frame used only to fill the 20-high spacer row; the visible 2-high frame
                // below is the separator line.
                var sep0 = new Frame() { Style = (Style)Application.Current.Resources["SeparatorFrame"], IsVisible = false };
                Grid.SetRow(sep0, 1);
                Grid.SetColumn(sep0, 0);

                var sep3 = new Frame() { Style = (Style)Application.Current.Resources["SeparatorFrame"] };
                Grid.SetRow(sep3, 2);
                Grid.SetColumn(sep3, 0);

                consumes_grid.Children.Add(not_available_label);
                consumes_grid.Children.Add(sep0);
                consumes_grid.Children.Add(sep3);
            } else
            {
                //print the usual consume
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 45 });
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 45 });
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 20 });
                consumes_grid.RowDefinitions.Add(new RowDefinition() { Height = 2 });

                //innerInnerGrid first row
                var first_row_grid = new Grid() {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions = copy_me_for_row_and_column_definitions.ColumnDefinitions
                };

                Grid.SetRow(first_row_grid, 0);
                Grid.SetColumn(first_row_grid, 0);

                Label anno_in_corso_label = new Label() { Text = "ANNO IN CORSO: " };
                anno_in_corso_label.Style = (Style)Application.Current.Resources["NewConsumeLabel"];

                Label new_consume_label = new Label() { Text = new_val };
                new_consume_label.Style = (Style)Application.Current.Resources["NewConsumeLabelBold"];

                Grid.SetRow(anno_in_corso_label, 0);
                Grid.SetRow(new_consume_label, 0);
                Grid.SetColumn(anno_in_corso_label, 0);
                Grid.SetColumn(new_consume_label, 1);

                first_row_grid.Children.Add(anno_in_corso_label);
                first_row_grid.Children.Add(new_consume_label);

                //innerInnerGrid second row
                var second_row_grid = new Grid() {

                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };
                // OpaqueGrid comes from the page's own resources, unlike the other styles, which
                // come from the application.
                second_row_grid.Style = (Style)Resources["OpaqueGrid"];
                second_row_grid.ColumnDefinitions = copy_me_for_row_and_column_definitions.ColumnDefinitions;

                Grid.SetRow(second_row_grid, 1);
                Grid.SetColumn(second_row_grid, 0);

                Label anno_precedente_label = new Label() { Text = "ANNO PRECEDENTE: " };
                anno_precedente_label.Style = (Style)Application.Current.Resources["OldConsumeLabel"];

                Label old_consume_label = new Label() { Text = old_val };
                old_consume_label.Style = (Style)Application.Current.Resources["OldConsumeLabelBold"];

                Grid.SetRow(anno_precedente_label, 0);
                Grid.SetRow(old_consume_label, 0);
                Grid.SetColumn(anno_precedente_label, 0);
                Grid.SetColumn(old_consume_label, 1);

                second_row_grid.Children.Add(anno_precedente_label);
                second_row_grid.Children.Add(old_consume_label);

                //separator 1
                var sep1 = new Frame() { Style = (Style)Application.Current.Resources["SeparatorFrame"], IsVisible = false };
                Grid.SetRow(sep1, 2);
                Grid.SetColumn(sep1, 0);

                //separator 4
                var sep4 = new Frame() { Style = (Style) Application.Current.Resources["SeparatorFrame"]};
                Grid.SetRow(sep4, 3);
                Grid.SetColumn(sep4, 0);

                consumes_grid.Children.Add(first_row_grid);
                consumes_grid.Children.Add(second_row_grid);
                consumes_grid.Children.Add(sep1);
                consumes_grid.Children.Add(sep4);
            }

	        return res;
	    }

	    /// <summary>
	    /// Floors the percent to two decimals and pads to two digits: 12.5 becomes 0.125, then
	    /// 1250, floor 1250, divided by 100 gives 12.5, padded to "12.50". Floor rounds toward
	    /// negative infinity, so negatives move away from zero.
	    /// </summary>
	    private string formatP(double p)
	    {
	        p /= 100;

	        string old_str = (Math.Floor(p * Math.Pow(10, 4))/(100)).ToString();
            // A copy with commas turned into dots is used only to count decimal digits under any
            // culture.
            string str = old_str.Replace(",", ".");

	        if (str.Contains("."))
	        {
	            while (str.Split(new string[] { "." }, 200, StringSplitOptions.RemoveEmptyEntries)[1].Length < 2)
	            {
	                str += "0";
                    old_str += "0";
	            }

	        }

            // Returns the culture-formatted string, padded in step with the dot copy.
            return old_str;
	    }

	    /// <summary>
	    /// Picks the embedded image for a percent: r_inf for zero or infinity, otherwise r1 to r8
	    /// by the bands also used in fixGraphPicLabel.
	    /// </summary>
	    private string getProperGraphPicResource(double current)
	    {
	        if (Double.IsInfinity(current) || current == 0)
	        {
	            return "dordanix.Assets.Images.raimbow.r_inf.png";
	        }

	        string res = "dordanix.Assets.Images.raimbow.r";

	        //devo fare '[i-1, i)'
	        int target_color = 0;

	        if (current < -0.5)
	            target_color = 0;
	        else if (-0.5 <= current && current < -0.25)
	            target_color = 1;
	        else if (-0.25 <= current && current < -0.05)
	            target_color = 2;

	        else if (-0.05 <= current && current < 0)
	            target_color = 3;
	        else if (0 <= current && current < 0.05)
	            target_color = 4;

	        else if (0.05 <= current && current < 0.25)
	            target_color = 5;
	        else if (0.25 <= current && current < 0.5)
	            target_color = 6;

	        else
	            target_color = 7;

	        // Shifts band 0 to 7 onto file suffixes 1 to 8.
	        target_color++;

	        return res + target_color.ToString() + ".png";
	    }
	}
}
