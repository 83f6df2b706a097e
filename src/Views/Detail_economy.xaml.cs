/*
 * Builds a page estimating end-of-season heating costs, with one box per room from
 * ContextService.eco_data and a summary box of totals. Each room box shows UC and euro values for
 * a radiator adjustment step from -4 (radiator closed) to +3. Its plus and minus buttons move that
 * step, reload the room's values from the matching EcoData fields and rebuild the summary. The
 * summary is not computed from EcoData: it reads back the text of the room boxes' labels and
 * parses it with stringToDouble. Both that read-back and the button handlers depend on the exact
 * order in which buildEconomyBox adds children. Numbers are shown with a dot before the last three
 * integer digits and a comma as decimal separator.
 */
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using Xamarin.Essentials;
using dordanix.Services;
using dordanix.Models;
using dordanix.Tools;
using System.Linq;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_economy : ContentPage
	{
        /// <summary>
        /// Text shown for step 0. percentLabelShift also compares the label text with this value to
        /// recognise the neutral step, so changing it changes both display and parsing.
        /// </summary>
        private string neutral_Label = "Abituale";
        /// <summary>
        /// Text shown for step -4. percentLabelShift recognises it by exact comparison, like
        /// neutral_Label.
        /// </summary>
        private string close_rad_label = "Radiatore chiuso";
        /// <summary>
        /// Overwritten on every OnAppearing from the current location. It chooses visible or blank
        /// styles for the euro labels and decides whether the summary shows its euro rows.
        /// </summary>
        private bool userCanSeeEuroFields = true;
        private List<EcoData> eco_data;
        /// <summary>
        /// Parsed from the first eco_data entry's quota_mill in initToolBoxes. getResumeParsedData
        /// adds it to the room euro total to get the overall cost.
        /// </summary>
        private double quotaInfo;

		public Detail_economy ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs before anything on this page reads ContextService, so it comes first.
            CallMeOnAppearing.doCallMeOnAppearing();
            userCanSeeEuroFields = ContextService.current_location_bean.has_euro_economy;

            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
            eco_data = ContextService.eco_data;
            // Sorting makes the boxes appear alphabetically by room name. Each box's row index
            // then equals its position in this sorted list.
            eco_data = eco_data.OrderBy(o => o.room_name).ToList();

            List<DataAnalisysDates> d = DataService.GetDatesForAnalysis();
            // Takes the first label of the last analysis-date entry and turns escaped slashes "\/"
            // into "-". An empty date list would throw on the index.
            string endDate = d[d.Count - 1].Labels[0].Replace("\\/", "-");
            LabelStimaData.Text = "Stima di fine stagione " + endDate;

            if (eco_data.Count == 0) //no echo_data? show warning that there are no data available.
            {
                warnZone.IsVisible = true;
                // Opacity 0 hides the disclaimer but, unlike IsVisible, keeps its layout space.
                disclaimerBox.Opacity = 0;
                return;
            }

            //personalised page with user eco_data
            mainInit();
        }

        /// <summary>
        /// Order matters: initToolBoxes sets quotaInfo and fills LayoutForToolBoxes, and
        /// getResumeBox reads both.
        /// </summary>
        private void mainInit()
        {
            initToolBoxes();
            resume_container.Content = getResumeBox();
        }

        /// <summary>
        /// Sums the values currently shown in every room box, so it reflects the step each room is
        /// set to. It returns five strings: UC total, quota, euro consumption total, overall cost,
        /// and the signed variation or "--".
        /// </summary>
        private List<string> getResumeParsedData()
        {
            double totalEuro = 0;
            double totalUc = 0;
            double totalVariationEuro = 0;
            foreach (Grid roomContainer in LayoutForToolBoxes.Children)
            {
                // Child 1 of the room container is its toolBody, and child 1 of toolBody is
                // valsContainer, as added by buildEconomyBox.
                Grid toolContainer = (Grid)((Grid)roomContainer.Children[1]).Children[1];
                List<string> variationData = new List<string>();
                foreach (View element in toolContainer.Children)
                {
                    if (element is Label)
                    {
                        // Collects valsContainer's labels in insertion order: 0 "Stima fine
                        // stagione", 1 UC value, 2 euro value, 3 "Variazione", 4 variation value.
                        // The spacer Frame is skipped.
                        variationData.Add(((Label)element).Text);
                    }
                }

                string euro = variationData.ElementAt(2);
                string target_uc = variationData.ElementAt(1);
                string variation_euro = variationData.ElementAt(4);

                double roomTotalEuro = stringToDouble(euro);
                double roomTotalUc = stringToDouble(target_uc);
                // A room whose variation still reads "--" parses to 0 because stringToDouble
                // catches the failure, so unchanged rooms add nothing.
                double roomVariationEsimate = stringToDouble(variation_euro);

                totalEuro += roomTotalEuro;
                totalUc += roomTotalUc;
                totalVariationEuro += roomVariationEsimate;
            }

            double totalCost = totalEuro + quotaInfo;
            // "0.#####" keeps up to five decimals without trailing zeros. The culture's decimal
            // mark may be "," or ".", and formatLabel normalises both. For example 1234.5 becomes
            // "€ 1.234,5".
            List<string> result = new List<string>() { "UC " + formatLabel(totalUc.ToString("0.#####")), "€ " + formatLabel(quotaInfo.ToString("0.#####")), "€ " + formatLabel(totalEuro.ToString("0.#####")), "€ " + formatLabel(totalCost.ToString("0.#####")) };

            // The minus is stripped here and re-added as a prefix. For example -56.25 gives
            // "56,25" and then "-€ 56,25". A total of exactly 0 becomes "--".
            string varLbl = formatLabel(totalVariationEuro.ToString("0.#####").Replace("-",""));
            string varLblPreSymble = totalVariationEuro > 0 ? "+€ " + varLbl : "-€ " + varLbl;
            if (totalVariationEuro == 0)
                varLblPreSymble = "--";
            result.Add(varLblPreSymble);

            return result;
        }

        /// <summary>
        /// Rebuilt from scratch on every button press and swapped into resume_container.
        /// </summary>
        private View getResumeBox()
        {
            List<string> toolsSum = getResumeParsedData();
            string variationText = toolsSum.ElementAt(4);
            Color variationColor;
            // A negative total (saving) is green and a positive one red, read from the first
            // character of "-€ …" or "+€ …".
            if (variationText == "--") variationColor = (Color)Xamarin.Forms.Application.Current.Resources["OpaqueBackground"];
            else
                variationColor = variationText[0] == '-' ? Color.Green : Color.Red;

            Grid container = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Row eco_data.Count is the row just after the last room box.
            Grid.SetRow(container, eco_data.Count);
            Grid.SetColumn(container, 0);
            container.RowDefinitions.Add(new RowDefinition { Height = 60 });
            container.RowDefinitions.Add(new RowDefinition { Height = 310 });

            Label roomNameLabel = new Label { Text = "TOTALE UNITÀ IMMOBILIARE" };
            roomNameLabel.Style = (Style)Resources["EconomyTitle"];

            Grid toolBody = new Grid { RowSpacing = 5, ColumnSpacing = -2 };
            // Eight rows matching the layout below: the estimate title, UC, separator, quota,
            // consumption, total, separator and variation. Without euro access only the first two
            // rows are filled, but all heights are still reserved.
            injectRowDefinitions(toolBody, new int[] { 30, 30, 2, 30, 30, 30, 2, 40 });

            gridAdd(container, roomNameLabel, 0, 0);
            gridAdd(container, toolBody, 1, 0);

            // Running row index, incremented after each row is filled.
            int i = 0;
            //SEZ1--------------------------
            //---SEZ.1.1
            Label finestagioneLbl = new Label { Text = "Stima fine stagione" };
            finestagioneLbl.Style = (Style)Resources["EconomyResumeValue"];
            gridAdd(toolBody, finestagioneLbl, i, 1);
            i++;
            //---SEZ.1.2
            gridAdd(toolBody, new Label { Text = "Unità contabilizzate", Style = (Style)Resources["EconomyResumeHeader"] }, i, 0);
            gridAdd(toolBody, new Label { Text = toolsSum.ElementAt(0), Style = (Style)Resources["EconomyResumeValue"] }, i, 1);
            i++;

            //SEZ2--------------------------
            //---SEZ.2.1
            if (userCanSeeEuroFields)
            {
                // The separator is added to both columns so the line spans the full width.
                gridAdd(toolBody, new Frame { Style = (Style)Xamarin.Forms.Application.Current.Resources["SeparatorFrame"] }, i, 0);
                gridAdd(toolBody, new Frame { Style = (Style)Xamarin.Forms.Application.Current.Resources["SeparatorFrame"] }, i, 1);
                i++;
                //---SEZ.2.2
                gridAdd(toolBody, new Label { Text = "Quota millesimi", Style = (Style)Resources["EconomyResumeHeader"] }, i, 0);
                gridAdd(toolBody, new Label { Text = toolsSum.ElementAt(1), Style = (Style)Resources["EconomyResumeValue"] }, i, 1);
                i++;
                //---SEZ.2.3
                gridAdd(toolBody, new Label { Text = "Quota consumo", Style = (Style)Resources["EconomyResumeHeader"] }, i, 0);
                gridAdd(toolBody, new Label { Text = toolsSum.ElementAt(2), Style = (Style)Resources["EconomyResumeValue"] }, i, 1);
                i++;
                gridAdd(toolBody, new Label { Text = "Totale", Style = (Style)Resources["EconomyResumeHeader"] }, i, 0);
                gridAdd(toolBody, new Label { Text = toolsSum.ElementAt(3), Style = (Style)Resources["EconomyResumeValueBigger"] }, i, 1);

                //SEZ3--------------------------
                i++;
                gridAdd(toolBody, new Frame { Style = (Style)Xamarin.Forms.Application.Current.Resources["SeparatorFrame"] }, i, 0);
                gridAdd(toolBody, new Frame { Style = (Style)Xamarin.Forms.Application.Current.Resources["SeparatorFrame"] }, i, 1);
                i++;
                gridAdd(toolBody, new Label { Text = "Variazione", Style = (Style)Resources["EconomyResumeHeader"] }, i, 0);
                Label variationLabel = new Label { Text = toolsSum.ElementAt(4), Style = (Style)Resources["EconomyResumeValue"] };
                variationLabel.TextColor = variationColor;
                gridAdd(toolBody, variationLabel, i, 1);
                i++; //EO: sezione
            }

            return container;
        }

        /// <summary>
        /// Each room box goes into the row given by its position in the sorted eco_data. The boxes
        /// of an earlier appearance are removed first.
        /// </summary>
        private void initToolBoxes()
        {
            if (eco_data.Count == 0) return;

            LayoutForToolBoxes.Children.Clear();
            int i = 0;
            foreach (EcoData ed in eco_data)
            {
                LayoutForToolBoxes.Children.Add(buildEconomyBox(ed, i));
                i++;
            }

            EcoData firstEntry = eco_data.ElementAt(0);
            quotaInfo = stringToDouble(firstEntry.quota_mill.Replace(".", ","));
        }

        private View buildEconomyBox(EcoData e, int row_index)
        {

            //EUROBOX 1------------------------------------------
            Grid container = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Places the box in the row given by its sorted position in eco_data.
            Grid.SetRow(container, row_index);
            Grid.SetColumn(container, 0);
            container.RowDefinitions.Add(new RowDefinition { Height = 60 });
            container.RowDefinitions.Add(new RowDefinition { Height = 250 });
            container.RowDefinitions.Add(new RowDefinition { Height = 2 });
            container.RowDefinitions.Add(new RowDefinition { Height = 20 });


            Grid toolBody = new Grid { RowSpacing = 0, ColumnSpacing = 0 };

            Label roomNameLabel = new Label { Text = e.room_name.ToUpper() };
            roomNameLabel.Style = (Style)Resources["EconomyTitle"];


            Frame roomRowSeparator = new Frame { Style = (Style)Xamarin.Forms.Application.Current.Resources["SeparatorFrame"] };

            Frame firstToolSeparator = new Frame { Padding = 0, BackgroundColor = Color.Transparent, HasShadow = false };


            // The child order here is relied on elsewhere: child 0 must be the room-name label and
            // child 1 the toolBody.
            gridAdd(container, roomNameLabel, 0, 0);
            gridAdd(container, toolBody, 1, 0);
            gridAdd(container, roomRowSeparator, 2, 0);
            gridAdd(container, firstToolSeparator, 3, 0);

            Grid tool1 = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            int[] toolHeight = new int[7] { 50, 5, 40, 2, 40, 5, 50 };
            injectRowDefinitions(tool1, toolHeight);

            Grid valsContainer = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            int[] valsToolHeight = new int[6] { 50, 40, 40, 5, 50, 40 };
            injectRowDefinitions(valsContainer, valsToolHeight);

            // tool1 must be child 0 and valsContainer child 1 of toolBody, because
            // getResumeParsedData and getListOfRelevantViewsForEconomyToolUi index them.
            gridAdd(toolBody, tool1, 0, 0);
            gridAdd(toolBody, valsContainer, 0, 1);

            Label regolazioneLabel = new Label { Text = "Regolazione" };
            regolazioneLabel.Style = (Style)Resources["EconomyInnerTitle"];

            Frame secondToolSeparator = new Frame { Padding = 0, BackgroundColor = Color.Transparent, HasShadow = false };
                       

            // --->
            ImageButton plusButton = new ImageButton { Source = ImageSource.FromResource("dordanix.Assets.Images.blue_icons.plus.png") };
            plusButton.Style = (Style)Resources["EconomyBtnPlus"];
            Frame buttonSeparator = new Frame { Style = (Style)Resources["ButtonSeparator"] };

            // <---
            ImageButton minusButton = new ImageButton { Source = ImageSource.FromResource("dordanix.Assets.Images.blue_icons.minus.png") };
            minusButton.Style = (Style)Resources["EconomyBtnMinus"];
            Frame ThirdToolSep = new Frame { Padding = 0, BackgroundColor = Color.Transparent, HasShadow = false };
            //EO 2 btns line


            if (e.show_buttons)
            {
                //let functions takes care of buttons clicks
                plusButton.Clicked += (object sender, EventArgs args) => { plus_btn(sender, args); };
                // Handlers are attached only when show_buttons is true. Otherwise the buttons are
                // dimmed to 0.5 opacity and tapping them does nothing.
                minusButton.Clicked += (object sender, EventArgs args) => { minus_btn(sender, args); };
                plusButton.Opacity = 1;
                minusButton.Opacity = 1;
            }
            else
            { //no button allowed on this eco_data
                plusButton.Opacity = 0.5;
                minusButton.Opacity = 0.5;
            }

            // Every room starts at step 0, so its values come from the _0 fields and its variation
            // reads "--".
            Label ecoHeatLabel = new Label { Text = neutral_Label };
            ecoHeatLabel.Style = (Style)Resources["EconomyBigLabel"];

            Label ecoEuroLabel = new Label { Text = "Stima fine stagione" };
            ecoEuroLabel.Style = (Style)Resources["EconomyInnerTitle"];

            Label ucEcoValue = new Label { Text = getRoomEco(e, 0, false) };
            ucEcoValue.Style = (Style)Resources["EconomyVoiceBox"];

            Label eurosEcoValue = new Label { Text = getRoomEco(e, 0, true) };
            // Without euro access the euro labels still exist, with a blank style, so label
            // indices stay the same for the read-back code.
            eurosEcoValue.Style = (Style)Resources[userCanSeeEuroFields ? "EconomyVoiceBox" : "EconomyVoiceBoxBlank"];

            Frame valueSeparator = new Frame { Padding = 0, BackgroundColor = Color.Transparent, HasShadow = false };

            Label ecoEuroVariationLabel = new Label { Text = "Variazione" };
            ecoEuroVariationLabel.Style = (Style)Resources[userCanSeeEuroFields ? "EconomyInnerTitle" : "EconomyVoiceBoxBlank"];

            Label eurosEcoVariationValue = new Label { Text = "--" };
            eurosEcoVariationValue.Style = (Style)Resources[userCanSeeEuroFields ? "EconomyVoiceBox" : "EconomyVoiceBoxBlank"];

            gridAdd(tool1, regolazioneLabel, 0, 0);

            gridAdd(tool1, secondToolSeparator, 1, 0);

            gridAdd(tool1, plusButton, 2, 0);
            gridAdd(tool1, buttonSeparator, 3, 0);
            gridAdd(tool1, minusButton, 4, 0);

            gridAdd(tool1, ThirdToolSep, 5, 0);

            // This must stay the last child added to tool1, because
            // getListOfRelevantViewsForEconomyToolUi takes the last child as the step label.
            gridAdd(tool1, ecoHeatLabel, 6, 0);

            gridAdd(valsContainer, ecoEuroLabel, 0, 0);
            gridAdd(valsContainer, ucEcoValue, 1, 0);
            gridAdd(valsContainer, eurosEcoValue, 2, 0);

            gridAdd(valsContainer, valueSeparator, 3, 0);

            gridAdd(valsContainer, ecoEuroVariationLabel, 4, 0);
            gridAdd(valsContainer, eurosEcoVariationValue, 5, 0);

            return container;
        }

        /// <summary>
        /// Appends fixed-height rows in array order, one per element.
        /// </summary>
        private void injectRowDefinitions(Grid g, int[] rows_h)
        {
            foreach (int h in rows_h)
            {
                g.RowDefinitions.Add(new RowDefinition { Height = h });
            }
        }

        /// <summary>
        /// Children keep the order in which they are added here, which the index-based lookups in
        /// this page depend on.
        /// </summary>
        private void gridAdd(Grid g, View v, int row, int column)
        {
            g.Children.Add(v);
            Grid.SetRow(v, row);
            Grid.SetColumn(v, column);
        }

        /// <summary>
        /// Compares the euro figure now shown against the step-0 baseline eco_euro_0. For example,
        /// a label "1.250 €" parses to 1250; with a baseline of 1200 the diff is 50 and the label
        /// shows "+€ 50" in red.
        /// </summary>
        private void setRoomEcoDifference(EcoData e, string target, View tot_label)
        {
            Label tl = (Label)tot_label;

            double start0 = stringToDouble(e.eco_euro_0);
            double target_eur = stringToDouble(target);

            double diff = target_eur - start0;
            if (diff != 0)
            {
                string pm = diff > 0 ? "+" : "-";
                // The magnitude is formatted without its minus and the sign is written explicitly.
                // A lower cost (diff < 0) is shown in green.
                tl.Text = pm + "€ " + formatLabel(diff.ToString("0.#####").Replace(" ", "").Replace("-", ""));
                tl.TextColor = diff < 0 ? Color.Green : Color.Red;

                return;
            }

            tl.Text = "--";
            tl.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["OpaqueBackground"];
        }

        /// <summary>
        /// Maps step i to the EcoData field: 1 to 3 use the plain fields, -1 to -3 the _neg fields,
        /// -4 the _close field and 0 the baseline. Callers only pass values in the range
        /// percentLabelShift clamps to.
        /// </summary>
        private string getRoomEco(EcoData e, int i, bool euro)
        {
            string eco_str = "";

            if (i == 3 & euro) eco_str = e.eco_euro_3;
            if (i == 2 & euro) eco_str = e.eco_euro_2;
            if (i == 1 & euro) eco_str = e.eco_euro_1;
            if (i == 0 & euro) eco_str = e.eco_euro_0;

            if (i == -1 & euro) eco_str = e.eco_euro_1_neg;
            if (i == -2 & euro) eco_str = e.eco_euro_2_neg;
            if (i == -3 & euro) eco_str = e.eco_euro_3_neg;

            if (i == -4 & euro) eco_str = e.eco_euro_close;


            if (i == 3 && !euro) eco_str = e.eco_uc_3;
            if (i == 2 && !euro) eco_str = e.eco_uc_2;
            if (i == 1 && !euro) eco_str = e.eco_uc_1;
            if (i == 0 && !euro) eco_str = e.eco_uc_0;

            if (i == -1 && !euro) eco_str = e.eco_uc_1_neg;
            if (i == -2 && !euro) eco_str = e.eco_uc_2_neg;
            if (i == -3 && !euro) eco_str = e.eco_uc_3_neg;

            if (i == -4 && !euro) eco_str = e.eco_uc_close;

            //check for null
            if (eco_str == "null") return "--";


            // For example "1234.5" becomes "1.234,5", then gets the " €" or " UC" suffix.
            eco_str = formatLabel(eco_str);

            if (euro) eco_str = eco_str + " €";
            else eco_str = eco_str + " UC";

            return eco_str;
        }

        /// <summary>
        /// Parses display strings produced by this page back into numbers. Dots are treated as
        /// thousands separators and the comma as the decimal mark. Null, empty or "null" give 0.
        /// </summary>
        private double stringToDouble(String str)
        {
            if (String.IsNullOrEmpty(str) || str == "null") return 0;

            try
            {

                // A minus anywhere in the string makes the result negative; the sign is read
                // before every minus is stripped.
                bool isNeg = str.IndexOf("-") != -1;
                str = str.Replace(" ", "");
                str = str.Replace("UC", "");
                str = str.Replace("€", "");
                str = str.Replace("+", "");
                str = str.Replace("-", "");
                str = str.Replace(".", "");
                str = str.Replace(",", ".");
                // Example: "-€ 1.234,56" becomes "1234.56", which splits into "1234" and "56",
                // giving 1234 + 0.56 and then -1234.56.
                string[] split = str.Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                double d_value;
                if (split.Length > 1)
                {
                    double d0 = int.Parse(split[0]);
                    double d1 = double.Parse("0." + split[1], CultureInfo.InvariantCulture);
                    d_value = d0 + d1;
                }
                else
                {
                    // A string with no digits left, such as "--", yields an empty split, and this
                    // index throws. The catch below then returns 0.
                    d_value = int.Parse(split[0]);
                }

                if (isNeg)
                    d_value *= -1;

                return d_value;
            }
            catch (Exception e)
            {
                DebugService.log(e);
                return 0;
            }
        }

        /// <summary>
        /// The input may use either "," or "." as decimal mark. The integer part gets one dot
        /// before its last three digits, and a comma separates the decimals.
        /// </summary>
        private string formatLabel(string vstr)
        {
            vstr = vstr.Replace(",", ".");

            if (vstr.Contains(".")) //generiamo la quota millesimi in virgola e passiamola come numero con virgola!
            {
                //elaborazione con parte decimale
                string[] parts = vstr.Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                // Example: "12345.67" becomes "12.345" + "," + "67".
                return formatLabel(parts[0]) + "," + parts[1];
            }
            else
            {
                //elaborazione lineare
                if (vstr.Length < 4) return vstr;

                int start_length = vstr.Length;
                // Only one dot is inserted, so "1234567" becomes "1234.567". Callers strip a minus
                // sign before calling in the variation paths.
                return vstr.Substring(0, start_length - 3) + "." + vstr.Substring(start_length - 3, 3);
            }
        }

        private void minus_btn(object sender, EventArgs e)
        {
            List<View> l = getListOfRelevantViewsForEconomyToolUi((View)sender);
            int target_percent = percentLabelShift((Label)l[0], false);

            // The room box must be updated before the summary is rebuilt, because getResumeBox
            // reads the labels just changed.
            updateToolBox(l, target_percent);
            resume_container.Content = getResumeBox();
        }

        private void plus_btn(object sender, EventArgs e)
        {
            List<View> l = getListOfRelevantViewsForEconomyToolUi((View)sender);
            int target_percent = percentLabelShift((Label)l[0], true);
            updateToolBox(l, target_percent);
            resume_container.Content = getResumeBox();
        }

        /// <summary>
        /// Expects the list from getListOfRelevantViewsForEconomyToolUi: 0 step label, 2 UC value,
        /// 3 euro value, 5 variation value, 6 room name.
        /// </summary>
        private void updateToolBox(List<View> l, int i)
        {
            Label tot_uc = (Label)l[2];
            Label tot_euro = (Label)l[3];
            Label tot_variazione = (Label)l[5];
            Label nome_stanza_lbl = (Label)l[6];
            foreach (EcoData e in eco_data)
            {
                // The box is matched to its data by the upper-cased room name. If several entries
                // share a name, each is applied in turn and the last one's values remain.
                if (e.room_name.ToUpper() == nome_stanza_lbl.Text)
                {
                    tot_uc.Text = getRoomEco(e, i, false);
                    tot_euro.Text = getRoomEco(e, i, true);
                    setRoomEcoDifference(e, tot_euro.Text, tot_variazione);
                }
            }
        }

        /**
         *  Receives a label and parse its value to detect % offset from [-4;3] interval
         *  index 0 is neutral value
         *  Returns correction % after update
         */
        private int percentLabelShift(Label l, bool isPlus)
        {
            string actualValue = l.Text; //Using substring on "--" or "default" raises an exception
            int percentage = 0;

            // Non-special text has the form "+2C°" or "-3C°", so its first two characters are the
            // signed step. Clamping keeps it to one digit.
            if (actualValue != neutral_Label && actualValue != close_rad_label) percentage = int.Parse(actualValue.Substring(0, 2));
            if (actualValue == close_rad_label) percentage = -4; //override

            if (isPlus) percentage++;
            else percentage += -1;

            // Example: at "Radiatore chiuso" (-4), minus stays at -4 and plus gives "-3C°". At
            // "+3C°", plus stays at 3.
            if (percentage < -4) percentage = -4;
            if (percentage > 3) percentage = 3;

            string nextValue = percentage < 0 ? percentage.ToString() + "C°" : "+" + percentage.ToString() + "C°";
            if (percentage == 0) nextValue = neutral_Label;
            if (percentage == -4) nextValue = close_rad_label;
            l.Text = nextValue;

            return percentage;
        }

        /** from inner btn obtain the correct target_label. Traversing xaml parents/child*/
        private List<View> getListOfRelevantViewsForEconomyToolUi(View b)
        {
            //Label = nome della stanza
            //target_label = percentuale
            //tot_uc = calcolo uc
            //tot_euro = calcolo euro
            //tot_variazione = calcolo variazione

            Grid toolColumn = (Grid)b.Parent;
            // The button's parent is tool1, its parent is the room's toolBody, and that one's
            // parent is the room container built in buildEconomyBox.
            Grid roomContainer = (Grid)toolColumn.Parent.Parent;
            Grid valsContainer = (Grid)((Grid)toolColumn.Parent).Children[1];

            Label targetPercent = (Label)toolColumn.Children[toolColumn.Children.Count - 1];
            Label nomestanza_lbl = (Label)roomContainer.Children[0];

            List<View> l = new List<View>();
            l.Add(targetPercent);
            foreach (View v in valsContainer.Children)
            {
                if (v is Label)
                    l.Add(v);
            }

            // Result order: step label, the five valsContainer labels in insertion order, then the
            // room name.
            l.Add(nomestanza_lbl);

            return l;
        }

        void open_menu(object sender, EventArgs e)
        {
            NavigationService.presentMenu(true);
        }
    }
}
