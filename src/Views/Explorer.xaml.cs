/*
 * Builds a master-detail page split in portrait, passes itself to NavigationService.setExplorer,
 * and on each appearance picks its detail page by the current location's diretta_label.
 */
using dordanix.Services;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Explorer : MasterDetailPage
    {
        public Explorer()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.SplitOnPortrait;

            NavigationService.setExplorer(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new detail page is created on every appearance, so whatever state the previous
            // detail page held is dropped.
            if (ContextService.current_location_bean.diretta_label.Length > 0)
            {
                Detail = new Detail_consumo_corrente_diretta();
            }
            else
            {
                Detail = new Detail_contatori();
            }
        }
    }
}
