/*
 * Builds the personal-data page in code: one grid inside a scroll view, with its rows declared
 * first and then filled by index with spacer frames, a top bar, a name entry with a save button,
 * and nine caption/value label pairs whose value labels are kept in fields.
 */
using dordanix.Tools;
using dordanix.Tools.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace dordanix.Views
{
	public partial class Detail_i_miei_dati : ContentPage
	{
		ScrollView page_top_level;
		Label LocationLabel, Condominio, Indirizzo, Civico, Citta, Interno, Piano, Scala, Inquilino, Proprietario;
		CustomEntry nome_locazione;

		/// <summary>
		/// The rows add up to 8 + 1 + 3 + 27 = 39, indexes 0–38, matching the last AddToGrid row.
		/// </summary>
		private void InitializeComponent()
		{
			var optionsCustomEntry = new Style(typeof(CustomEntry));
			optionsCustomEntry.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = FindResource("MainLight") });
			Resources.Add("OptionsCustomEntry", optionsCustomEntry);

			page_top_level = new ScrollView { Style = (Style)FindResource("MainWrapWhite") };

			var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, Padding = new Thickness(15) };
			AddRows(grid, 10, 1, 50, 1, 50, 1, 40, 30);
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			AddRows(grid, 10, 30, 20);
			for (int i = 0; i < 9; i++)
				AddRows(grid, 30, 30, 20);

			AddToGrid(grid, CreateFrame(Color.Transparent), 0);
			AddToGrid(grid, CreateFrame((Color)FindResource("OpaqueBackground")), 1);

			var topBar = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
			topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
			topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
			var menuButton = new ImageButton
			{
				Source = ImageFromResource("Assets.Images.blue_icons.menu.png"),
				Style = (Style)FindResource("MenuIconMenu")
			};
			menuButton.Clicked += open_menu;
			AddToGrid(topBar, menuButton, 0, 0);
			LocationLabel = new Label { Style = (Style)FindResource("TopBar") };
			AddToGrid(topBar, LocationLabel, 0, 1);
			AddToGrid(grid, topBar, 2);

			AddToGrid(grid, CreateFrame((Color)FindResource("OpaqueBackground")), 3);
			AddToGrid(grid, new Label { Text = "I miei dati", Style = (Style)FindResource("LegendTitle") }, 4);
			AddToGrid(grid, CreateFrame((Color)FindResource("OpaqueBackground")), 5);
			AddToGrid(grid, CreateFrame(Color.Transparent), 6);
			AddToGrid(grid, CreateDataInfoLabel("Unità immobiliare"), 7);

			var nameGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(0) };
			nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
			nameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
			nome_locazione = new CustomEntry
			{
				Placeholder = "Nome unità immobiliare",
				Style = (Style)FindResource("OptionsCustomEntry")
			};
			AddToGrid(nameGrid, nome_locazione, 0);
			AddToGrid(nameGrid, new Frame { Style = (Style)FindResource("SeparatorFrame") }, 1);
			AddToGrid(grid, nameGrid, 8);

			AddToGrid(grid, CreateFrame(Color.Transparent), 9);

			var saveButton = new ImageButton
			{
				Style = (Style)FindResource("FormButton"),
				Margin = new Thickness(0, 0, 10, 0),
				Source = ImageFromResource("Assets.Images.blue_icons.done.png")
			};
			saveButton.Clicked += Button_Clicked;
			AddToGrid(grid, saveButton, 10);

			AddToGrid(grid, CreateFrame(Color.Transparent), 11);

			AddToGrid(grid, CreateDataInfoLabel("Condominio"), 12);
			Condominio = CreateDataInfoLabel();
			AddToGrid(grid, Condominio, 13);
			AddToGrid(grid, CreateFrame(Color.Transparent), 14);

			AddToGrid(grid, CreateDataInfoLabel("Indirizzo"), 15);
			Indirizzo = CreateDataInfoLabel();
			AddToGrid(grid, Indirizzo, 16);
			AddToGrid(grid, CreateFrame(Color.Transparent), 17);

			AddToGrid(grid, CreateDataInfoLabel("Civico"), 18);
			Civico = CreateDataInfoLabel();
			AddToGrid(grid, Civico, 19);
			AddToGrid(grid, CreateFrame(Color.Transparent), 20);

			AddToGrid(grid, CreateDataInfoLabel("Città"), 21);
			Citta = CreateDataInfoLabel();
			AddToGrid(grid, Citta, 22);
			AddToGrid(grid, CreateFrame(Color.Transparent), 23);

			AddToGrid(grid, CreateDataInfoLabel("Interno"), 24);
			Interno = CreateDataInfoLabel();
			AddToGrid(grid, Interno, 25);
			AddToGrid(grid, CreateFrame(Color.Transparent), 26);

			AddToGrid(grid, CreateDataInfoLabel("Piano"), 27);
			Piano = CreateDataInfoLabel();
			AddToGrid(grid, Piano, 28);
			AddToGrid(grid, CreateFrame(Color.Transparent), 29);

			AddToGrid(grid, CreateDataInfoLabel("Scala"), 30);
			Scala = CreateDataInfoLabel();
			AddToGrid(grid, Scala, 31);
			AddToGrid(grid, CreateFrame(Color.Transparent), 32);

			AddToGrid(grid, CreateDataInfoLabel("Inquilino"), 33);
			Inquilino = CreateDataInfoLabel();
			AddToGrid(grid, Inquilino, 34);
			AddToGrid(grid, CreateFrame(Color.Transparent), 35);

			AddToGrid(grid, CreateDataInfoLabel("Proprietario"), 36);
			Proprietario = CreateDataInfoLabel();
			AddToGrid(grid, Proprietario, 37);
			AddToGrid(grid, CreateFrame(Color.Transparent), 38);

			page_top_level.Content = grid;
			Content = page_top_level;
		}

		private object FindResource(string key)
		{
			// Page resources are searched first, so the page-level OptionsCustomEntry is found. A
			// missing key returns null, which the (Style) casts accept.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		private static ImageSource ImageFromResource(string source)
		{
			return new ImageResourceExtension { Source = source }.ProvideValue(null);
		}

		private static void AddRows(Grid grid, params double[] heights)
		{
			foreach (var height in heights)
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height) });
		}

		private static void AddToGrid(Grid grid, View view, int row, int column = 0)
		{
			Grid.SetRow(view, row);
			Grid.SetColumn(view, column);
			grid.Children.Add(view);
		}

		private static Frame CreateFrame(Color backgroundColor)
		{
			return new Frame
			{
				Padding = new Thickness(0),
				HasShadow = false,
				BackgroundColor = backgroundColor
			};
		}

		private Label CreateDataInfoLabel(string text = null)
		{
			return new Label { Text = text, Style = (Style)FindResource("DataInfo") };
		}
	}
}
