using System;
using dordanix.Views;
using dordanix.Services;
using dordanix.Views.Home;
using dordanix.Views.Menu;
using dordanix.Views.Devices;
using dordanix.ViewModels;
using Xamarin.Forms;
using dordanix.Views.Consumption;
using dordanix.Views.Delivery;
using Xamarin.Essentials;
using dordanix.Models.Json;
using static dordanix.Views.ProfilePage;
using dordanix.Tools;
using Microcharts;
using Microcharts.Forms;
using dordanix.Services.Flows;
using dordanix.Views.DirettaView;

namespace dordanix
{
    public partial class App : Application
    {
        #region Constructor

        public App()
        {
            InitializeComponent();
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// Metodo iniziale per l'avvio dell'interfaccia utente (metodo base di Application)
        /// </summary>
        protected override async void OnStart()
        {
            var storage = new Services.Storage.Storage();

            if (!string.IsNullOrEmpty(storage.GetNotificationToken()))
            {
                // Chiama il primo flusso
                FirstFlow flow = new FirstFlow(this);
                await flow.Run();
            }
        }

        /// <summary>
        /// Quando l'app non è in primo piano viene richiamato questo
        /// </summary>
        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Se vengono soddisfatte le condizioni e viene richiamata non riesegue la OnStart, invece la OnResume
        /// </summary>
        protected override async void OnResume()
        {
            var storage = new Services.Storage.Storage();

            if (!string.IsNullOrEmpty(storage.GetNotificationToken()))
            {
                // Chiama i flusso principale
                MainFlow flow = new MainFlow(this);

                await flow.Run();
            }
        }

        #endregion
    }
}
