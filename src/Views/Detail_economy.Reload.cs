/*
 * Handles an event by hiding the warning, restoring the disclaimer's opacity, then rerunning
 * OnAppearing.
 */
using System;
using Xamarin.Forms;

namespace dordanix.Views
{
    public partial class Detail_economy : ContentPage
    {
        private void reload(object sender, EventArgs e)
        {
            warnZone.IsVisible = false;
            disclaimerBox.Opacity = 1;
            // Called directly, so the page's appearance logic repeats without navigation.
            OnAppearing();
        }
    }
}
