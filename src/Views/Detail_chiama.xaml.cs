/*
 * Help page that shows the current flat's name and the help phone number, and hands that number to
 * the phone dialer when tapped.
 */
using System;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_chiama : ContentPage
    {
        public Detail_chiama()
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
            PhoneLabel.Text = ContextService.HelpPhone;
        }

        void call(object sender, EventArgs e)
        {
            // Reads HelpPhone again at tap time rather than taking the label's text.
            // Xamarin.Essentials throws when the number is null or blank.
            PhoneDialer.Open(ContextService.HelpPhone);
        }
    }
}
