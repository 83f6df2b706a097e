/*
 * Builds the economy page in code: it registers local styles, lays out a scrolling grid with a top
 * bar, a hidden warning, a disclaimer and empty tool and summary slots, and keeps those views in
 * fields.
 */
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    public partial class Detail_economy : ContentPage
    {
        ScrollView page_top_level;
        Label LocationLabel, LabelStimaData;
        Grid warnZone, disclaimerBox, LayoutForToolBoxes;
        Frame resume_container;

        /// <summary>
        /// Checks the page's own resources first and falls back to the application's resources for
        /// keys not found there.
        /// </summary>
        private object LookupResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            object opaque = LookupResource("OpaqueBackground");

            // Page styles
            var introFrameLabel = new Style(typeof(Label));
            introFrameLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            introFrameLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Body, typeof(Label)) });
            introFrameLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            introFrameLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            Resources.Add("IntroFrameLabel", introFrameLabel);

            var buttonSeparator = new Style(typeof(Frame));
            buttonSeparator.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(35, 0) });
            buttonSeparator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = opaque });
            buttonSeparator.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
            buttonSeparator.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            Resources.Add("ButtonSeparator", buttonSeparator);

            var economyLayout = new Style(typeof(StackLayout));
            economyLayout.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            Resources.Add("EconomyLayout", economyLayout);

            var economyLayoutCol1 = new Style(typeof(StackLayout));
            economyLayoutCol1.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            economyLayoutCol1.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            Resources.Add("EconomyLayoutCol1", economyLayoutCol1);

            var economyLayoutCol2 = new Style(typeof(StackLayout));
            economyLayoutCol2.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            economyLayoutCol2.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            Resources.Add("EconomyLayoutCol2", economyLayoutCol2);

            var economyTitle = new Style(typeof(Label));
            economyTitle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 22d });
            economyTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            economyTitle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            economyTitle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 20, 0, 0) });
            Resources.Add("EconomyTitle", economyTitle);

            var economyBtnPlus = new Style(typeof(ImageButton));
            economyBtnPlus.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            economyBtnPlus.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            economyBtnPlus.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 10) });
            Resources.Add("EconomyBtnPlus", economyBtnPlus);

            var economyBtnMinus = new Style(typeof(ImageButton));
            economyBtnMinus.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            economyBtnMinus.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            economyBtnMinus.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 15, 0, 0) });
            Resources.Add("EconomyBtnMinus", economyBtnMinus);

            var economyInnerTitle = new Style(typeof(Label));
            economyInnerTitle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyInnerTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            economyInnerTitle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            economyInnerTitle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            economyInnerTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyInnerTitle", economyInnerTitle);

            var economyVoiceBox = new Style(typeof(Label));
            economyVoiceBox.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyVoiceBox.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
            economyVoiceBox.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            economyVoiceBox.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            economyVoiceBox.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyVoiceBox", economyVoiceBox);

            var economyVoiceBoxBlank = new Style(typeof(Label));
            economyVoiceBoxBlank.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0d });
            Resources.Add("EconomyVoiceBoxBlank", economyVoiceBoxBlank);

            var economyBigLabel = new Style(typeof(Label));
            economyBigLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyBigLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            economyBigLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            economyBigLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10) });
            economyBigLabel.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 150d });
            economyBigLabel.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 70d });
            economyBigLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyBigLabel", economyBigLabel);

            var economyToRightLabel = new Style(typeof(Label));
            economyToRightLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyToRightLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            economyToRightLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            economyToRightLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(2) });
            economyToRightLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10, 20, 0) });
            economyToRightLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyToRightLabel", economyToRightLabel);

            var economyResumeHeader = new Style(typeof(Label));
            economyResumeHeader.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyResumeHeader.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            economyResumeHeader.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            economyResumeHeader.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            economyResumeHeader.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyResumeHeader", economyResumeHeader);

            var economyResumeValue = new Style(typeof(Label));
            economyResumeValue.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyResumeValue.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            economyResumeValue.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            economyResumeValue.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            economyResumeValue.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 10, 0) });
            economyResumeValue.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyResumeValue", economyResumeValue);

            var economyResumeValueBigger = new Style(typeof(Label));
            economyResumeValueBigger.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "segoe" });
            economyResumeValueBigger.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 22d });
            economyResumeValueBigger.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.EndAndExpand });
            economyResumeValueBigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 10, 0) });
            economyResumeValueBigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = opaque });
            Resources.Add("EconomyResumeValueBigger", economyResumeValueBigger);

            // Main grid
            var mainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(15)
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(300) });

            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = Color.Transparent }, 0, 0);
            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = (Color)opaque }, 0, 1);

            // Top bar
            var topBar = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });

            var menuButton = new ImageButton
            {
                Source = new ImageResourceExtension { Source = "Assets.Images.blue_icons.menu.png" }.ProvideValue(null),
                Style = (Style)LookupResource("MenuIconMenu")
            };
            menuButton.Clicked += open_menu;
            topBar.Children.Add(menuButton, 0, 0);

            var locationLabel = new Label { Style = (Style)LookupResource("TopBar") };
            topBar.Children.Add(locationLabel, 1, 0);
            mainGrid.Children.Add(topBar, 0, 2);

            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = (Color)opaque }, 0, 3);

            var labelStimaData = new Label { Style = (Style)LookupResource("LegendTitle") };
            mainGrid.Children.Add(labelStimaData, 0, 4);

            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = (Color)opaque }, 0, 5);
            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = Color.Transparent }, 0, 6);

            // Warning shown when the tools are missing
            var warnGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                IsVisible = false,
                Margin = new Thickness(20)
            };
            warnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            warnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            warnGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });

            var warnLabel = new Label
            {
                Text = "Gli Economy Tools non sono ancora stati scaricati, prova a riaggiornare la pagina.",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)opaque
            };
            warnGrid.Children.Add(warnLabel, 0, 0);
            warnGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = Color.Transparent }, 0, 1);

            var reloadButton = new ImageButton
            {
                Source = new ImageResourceExtension { Source = "Assets.Images.blue_icons.refresh_big.png" }.ProvideValue(null),
                BackgroundColor = Color.Transparent
            };
            reloadButton.Clicked += reload;
            warnGrid.Children.Add(reloadButton, 0, 2);
            mainGrid.Children.Add(warnGrid, 0, 7);

            // Disclaimer
            var disclaimerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(10),
                BackgroundColor = (Color)opaque
            };
            disclaimerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            disclaimerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var disclaimerTitle = new Label { Style = introFrameLabel };
            disclaimerTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            disclaimerTitle.Text = "DISCLAIMER";
            disclaimerGrid.Children.Add(disclaimerTitle, 0, 0);

            var disclaimerText = new Label { Style = introFrameLabel };
            disclaimerText.Text = "Gli importi sono da intendersi quale stima di massima riferita all'andamento dei consumi della stagione di riferimento standard, calcolati in ragione dei costi sostenuti nella stagione precedente, ipotizzando un analogo andamento del costo del combustibile.";
            disclaimerGrid.Children.Add(disclaimerText, 0, 1);
            mainGrid.Children.Add(disclaimerGrid, 0, 8);

            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = Color.Transparent }, 0, 9);

            var toolBoxesGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            mainGrid.Children.Add(toolBoxesGrid, 0, 10);

            mainGrid.Children.Add(new Frame { Padding = new Thickness(0), HasShadow = false, BackgroundColor = Color.Transparent }, 0, 11);

            var resumeFrame = new Frame { Padding = new Thickness(0), BackgroundColor = Color.Transparent };
            mainGrid.Children.Add(resumeFrame, 0, 12);

            var topLevel = new ScrollView
            {
                Style = (Style)LookupResource("MainWrapWhite"),
                Content = mainGrid
            };

            page_top_level = topLevel;
            LocationLabel = locationLabel;
            LabelStimaData = labelStimaData;
            warnZone = warnGrid;
            disclaimerBox = disclaimerGrid;
            LayoutForToolBoxes = toolBoxesGrid;
            resume_container = resumeFrame;

            Content = topLevel;
        }
    }
}
