namespace dordanix.Views
{
    public partial class Detail_economy : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Resets the warning and disclaimer state, then reruns the appearing logic to refresh
        /// content.
        /// </summary>
        private void reload(global::System.Object sender, global::System.EventArgs e)
        {
            warnZone.IsVisible = false;
            disclaimerBox.Opacity = 1;
            // Called directly, so it runs without the page actually reappearing.
            OnAppearing();
        }
    }
}
