/*
 * Lists the current flat's archived statements as download rows. The list is rebuilt each time the
 * page appears, and a placeholder label is shown when there are none. The static row builder is
 * also used by the instructions page, so a change to the row layout or the download step shows
 * there as well.
 */
using System;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_archivio_rendiconti : ContentPage
    {
        public Detail_archivio_rendiconti()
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
            CallMeOnAppearing.doCallMeOnAppearing();

            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);

            // OnAppearing runs on every return to the page, so the old rows are removed first;
            // without this they would pile up on each visit.
            data_filler.Children.Clear();
            foreach (Archive archive in DataService.GetArchives())
            {
                data_filler.Children.Add(buildPdfRow(this, archive.name, archive.subname, archive.path));
            }
            // Checks the children, not the archive list. The placeholder appears only when the
            // loop added no row, for example when GetArchives gives an empty list.
            if (data_filler.Children.Count == 0)
            {
                data_filler.Children.Add(new Label { Text = "Nessun rendiconto disponibile.", Style = (Style)Application.Current.Resources["PdfLabelLonely"] });
            }
        }

        /// <summary>
        /// One document row: icon, name, subname and the button that downloads the file at path,
        /// written with "\/" for "/" as the service sends it.
        /// </summary>
        public static View buildPdfRow(Page page, string name, string subname, string path)
        {
            var row = new Grid { RowSpacing = 0, ColumnSpacing = 5 };
            // The star widths 0.15, 0.7 and 0.15 split the row into 15% for the icon, 70% for the
            // two labels and 15% for the button.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });

            row.Children.Add(new Image { Source = ImageSource.FromResource("dordanix.Assets.Images.white_icons.archive.png"), Style = (Style)Application.Current.Resources["PdfImage"] }, 0, 0);
            var labels = new StackLayout { Spacing = 0 };
            labels.Children.Add(new Label { Text = name, FontAttributes = FontAttributes.Bold, Style = (Style)Application.Current.Resources["PdfLabelBold"] });
            labels.Children.Add(new Label { Text = subname, Style = (Style)Application.Current.Resources["PdfLabel"] });
            row.Children.Add(labels, 1, 0);

            var button = new ImageButton { Source = ImageSource.FromResource("dordanix.Assets.Images.blue_icons.search.png"), Style = (Style)Application.Current.Resources["PdfButton"] };
            // The handler captures page, name and path, so each button downloads its own row's
            // file and names its own document in the alert.
            button.Clicked += async (sender, args) =>
            {
                // Escaped slashes become plain ones, so "a\/b\/c.pdf" turns into "a/b/c.pdf". The
                // file is saved under the text after the last slash, here "c.pdf". A path with no
                // slash gives LastIndexOf -1, so the whole string becomes the name.
                string uri = path.Replace("\\/", "/");
                FileIoService.downloadAndSave(uri, uri.Substring(uri.LastIndexOf('/') + 1), FileIoService.USE_FORMS_DOWNLOADER);
                await page.DisplayAlert("Download", "Il documento " + name + " viene scaricato nella cartella Download.", "Ok");
            };
            row.Children.Add(button, 2, 0);
            return row;
        }
    }
}
