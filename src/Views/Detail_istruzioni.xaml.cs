/*
 * Offers the instructions PDF as a single download row, built with the archive page's row builder.
 */
using System;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_istruzioni : ContentPage
    {
        public Detail_istruzioni()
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

            // Cleared first so that returning to the page does not add a second row. buildPdfRow
            // turns any escaped slashes in the path into plain ones; a path with plain slashes
            // passes through unchanged.
            data_filler.Children.Clear();
            data_filler.Children.Add(Detail_archivio_rendiconti.buildPdfRow(this, "Istruzioni", "Guida all'uso dei ripartitori", ContextService.InstructionsPdfPath));
        }
    }
}
