/*
 * Builds the app's side menu at run time. Each time the page appears, it clears
 * outer_grid_container below its first two rows and refills it from one of two entry tables,
 * chosen by whether the current location has a non-empty diretta_label. Each entry is a
 * three-string array: icon name, caption and target view name. Entries whose icon is "title"
 * become caption-only section headers, and the rest become tappable rows. A tappable row keeps its
 * target view name in a hidden label, and the tap handler reads it back and passes it to
 * Services.NavigationService.navigate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace dordanix.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Entry table used when the location's diretta_label is non-empty, with each array holding
        /// icon name, caption and target view name in that index order. A "title" icon marks a
        /// section header whose third string is never read. Its 12 entries fill grid rows 2 to 13.
        /// </summary>
        private List<string[]> buttons_diretta = new List<string[]>()
        {
            new string[]{ "title", "I miei consumi", "" },
            new string[]{ "thermometer", "Lettura Corrente", "Detail_consumo_corrente_diretta" },
            new string[]{ "power", "Analisi Consumi", "Detail_analisi_consumi_diretta" },
            new string[]{ "title", "Area personale", "" },
            new string[]{ "archive", "Archivio Rendiconti", "Detail_archivio_rendiconti" },
            new string[]{ "pencil", "I miei dati", "Detail_i_miei_dati" },
            new string[]{ "title", "Assistenza", "" },
            new string[]{ "question", "Istruzioni", "Detail_istruzioni" },
            new string[]{ "wrench", "Richiesta Intervento", "Detail_richiesta_intervento" },
            new string[]{ "phone", "Chiamata Diretta", "Detail_chiama" },
            new string[]{ "title", "", "" },
            new string[]{ "title", "", "" },
        };

        /// <summary>
        /// Entry table for locations with an empty diretta_label, laid out like buttons_diretta.
        /// Its 18 entries fill grid rows 2 to 19. The final two are headers with empty captions, so
        /// each adds a 55-unit row that shows no text.
        /// </summary>
        private List<string[]> buttons = new List<string[]>()
        {
            new string[]{ "title", "I miei consumi", "" },
            new string[]{ "thermometer", "Elenco Ripartitori", "Detail_contatori" },
            new string[]{ "power", "Consumo Corrente", "Detail_consumo_corrente_miei" },
            new string[]{ "chart", "Analisi Stagione", "Detail_analisi_stagione_in_corso" },
            new string[]{ "graph_hist", "Consumi Storici", "Detail_consumi_storici_miei" },
            new string[]{ "title", "Il mio condominio", "" },
            new string[]{ "power", "Consumo Corrente", "Detail_consumo_corrente_condominio" },
            new string[]{ "graph_hist", "Consumi Storici", "Detail_consumi_storici_condominio" },
            new string[]{ "title", "Area personale", "" },
            new string[]{ "moneybag", "Economy Tools", "Detail_economy" },
            new string[]{ "archive", "Archivio Rendiconti", "Detail_archivio_rendiconti" },
            new string[]{ "pencil", "I miei dati", "Detail_i_miei_dati" },
            new string[]{ "title", "Assistenza", "" },
            new string[]{ "question", "Istruzioni", "Detail_istruzioni" },
            new string[]{ "wrench", "Richiesta Intervento", "Detail_richiesta_intervento" },
            new string[]{ "phone", "Chiamata Diretta", "Detail_chiama" },
            new string[]{ "title", "", "" },
            new string[]{ "title", "", "" },
        };

        public MenuPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The rows of an earlier appearance, from row 2 on, are removed before the menu's rows are
        /// added again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Tools.CallMeOnAppearing.doCallMeOnAppearing();

            NameLabel.Text = Services.ContextService.current_location_bean.full_name;

            while (outer_grid_container.RowDefinitions.Count > 2) outer_grid_container.RowDefinitions.RemoveAt(2);
            while (outer_grid_container.Children.Count > 2) outer_grid_container.Children.RemoveAt(2);

            //check condominio diretta
            if (Services.ContextService.current_location_bean.diretta_label.Length > 0)
            {
                // Only the length is checked, so any non-empty diretta_label selects
                // buttons_diretta whatever its text, and an empty one selects buttons.
                initMenuButtons_diretta();
            }
            else
            {
                initMenuButtons();
            }
        }

        /// <summary>
        /// The new text lasts only until the page appears again, because OnAppearing writes
        /// full_name back into NameLabel.
        /// </summary>
        public void updateTitleLabel(string title)
        {
            NameLabel.Text = title;
        }

        private void initMenuButtons_diretta()
        {
            // Starts at 2 so the first entry lands just below the two rows that OnAppearing keeps.
            // Each entry adds exactly one row, so index always equals the row count before the
            // add.
            var index = 2;
            foreach (string[] voice in buttons_diretta)
            {
                // Header rows get 55 units, matching the 25 + 30 rows inside a header grid. Button
                // rows get 44, which holds the 32 + 4 + 2 + 0 = 38 units of a button grid.
                outer_grid_container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(voice[0] == "title" ? 55 : 44) });
                outer_grid_container.Children.Add(addMenuVoice(voice, index), 0, index);
                index++;
            }
        }

        /// <summary>
        /// Same loop as initMenuButtons_diretta, differing only in reading the buttons table.
        /// </summary>
        private void initMenuButtons()
        {
            var index = 2;
            foreach (string[] voice in buttons)
            {
                outer_grid_container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(voice[0] == "title" ? 55 : 44) });
                outer_grid_container.Children.Add(addMenuVoice(voice, index), 0, index);
                index++;
            }
        }

        /// <summary>
        /// Dispatches on the first string alone: "title" gives a header, and any other value is
        /// treated as an icon name for a tappable row.
        /// </summary>
        private View addMenuVoice(string[] s, int index)
        {
            if (s[0] == "title")
            {
                return addMenuVoiceTitle(s, index);
            }
            else
            {
                return addMenuVoiceButton(s, index);
            }
        }

        private View addMenuVoiceTitle(string[] s, int index)
        {
            var target = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = Services.ContextService.customGridMenuRowStyler.Margin
            };
            // Row 0 holds a transparent 25-unit spacer frame and row 1 holds the caption, so the
            // header text sits at the bottom of its 55-unit row. Header grids get no tap
            // recognizer, so tapping them does nothing.
            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

            var frame = new Frame() { Padding = 0, HasShadow = false, BackgroundColor = Color.Transparent };
            Grid.SetColumn(frame, 0);
            Grid.SetRow(frame, 0);

            var label = new Label() { Text = s[1], Style = (Style)Application.Current.Resources["MenuTitle"] };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 1);

            target.Children.Add(frame);
            target.Children.Add(label);
            Grid.SetRow(target, index);
            Grid.SetColumn(target, 0);

            return target;
        }

        private View addMenuVoiceButton(string[] s, int index)
        {
            var target = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = Services.ContextService.customGridMenuRowStyler.Margin
            };
            // The recognizer is attached to this outer grid, so this grid is the sender that
            // row_clicked receives and casts back to Grid.
            addClickListenerRow(target);

            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });
            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            // With zero height and Opacity 0 on its label, this row takes no space and shows
            // nothing.
            target.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });//TEXT LABEL HIDE

            var layoutIconLabel = new Grid();
            Grid.SetRow(layoutIconLabel, 0);
            Grid.SetColumn(layoutIconLabel, 0);
            // The icon/caption grid takes its columns from the shared customGridMenuRowStyler,
            // with the icon placed in column 0 and the caption in column 1.
            foreach (var x in Services.ContextService.customGridMenuRowStyler.ColumnDefinitions)
            {
                layoutIconLabel.ColumnDefinitions.Add(x);
            }

            var icon = new Image() { Style = (Style)Application.Current.Resources["MenuIcon"] };
            // The icon name becomes part of an embedded resource path, e.g. "power" gives
            // dordanix.Assets.Images.white_icons.power.png.
            icon.Source = ImageSource.FromResource("dordanix.Assets.Images.white_icons." + s[0] + ".png");
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);

            var label = new Label() { Text = s[1], Style = (Style)Application.Current.Resources["MenuVoice"] };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);

            layoutIconLabel.Children.Add(icon);
            layoutIconLabel.Children.Add(label);

            var frame = new Frame() { Padding = 0, HasShadow = false, BackgroundColor = Color.Transparent };
            Grid.SetRow(frame, 1);
            Grid.SetColumn(frame, 0);

            var frame_splitter = new Frame() { Style = (Style)Application.Current.Resources["SeparatorFrameWhite"] };
            Grid.SetRow(frame_splitter, 2);
            Grid.SetColumn(frame_splitter, 0);

            // Carries the target view name, such as "Detail_contatori", as invisible text so the
            // tap handler can find its destination from the tapped grid alone.
            var label_nome_vista = new Label() { Opacity = 0, Text = s[2] };
            Grid.SetRow(label_nome_vista, 3);
            Grid.SetColumn(label_nome_vista, 0);

            // The add order fixes child indices. row_clicked reads Children[3], so
            // label_nome_vista must stay the fourth child; reordering these adds would make that
            // cast yield another child or null.
            target.Children.Add(layoutIconLabel);
            target.Children.Add(frame);
            target.Children.Add(frame_splitter);
            target.Children.Add(label_nome_vista);
            Grid.SetRow(target, index);
            Grid.SetColumn(target, 0);

            return target;
        }

        private void addClickListenerRow(View target)
        {
            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.NumberOfTapsRequired = 1;
            // With NumberOfTapsRequired at 1, every single tap fires, and the lambda forwards the
            // tapped grid as sender.
            gestureRecognizer.Tapped += (sender, args) => row_clicked(sender, args);
            target.GestureRecognizers.Add(gestureRecognizer);
        }
        private void row_clicked(object sender, EventArgs e)
        {
            var container = sender as Grid;

            // Index 3 is label_nome_vista because of the add order in addMenuVoiceButton, and its
            // Text is the third string of the tapped entry.
            var nome_vista_label = container.Children[3] as Label;
            var nome_vista = nome_vista_label.Text;

            //reset static remote label
            Views.Detail_analisi_stagione_in_corso.remote_navigation_Label = "";

            // For example, tapping the "Istruzioni" row passes "Detail_istruzioni" here.
            Services.NavigationService.navigate(nome_vista);
        }

        private void go_back(object sender, EventArgs e)
        {
            // Navigates by the fixed name "OverviewPage" rather than through any menu entry.
            Services.NavigationService.navigate("OverviewPage");
        }
    }
}
