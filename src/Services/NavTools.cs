using System;
using System.Threading.Tasks;
using dordanix.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(dordanix.Services.NavTools))]
namespace dordanix.Services
{
    /// <summary>
    /// The app's INavTools: the menu is the Explorer's, and closing goes back to the page request.
    /// </summary>
    public class NavTools : INavTools
    {
        public Task OpenMainMenuAsync(Type page)
        {
            NavigationService.presentMenu(true);
            return Task.CompletedTask;
        }

        public Task CloseAsync()
        {
            NavigationService.goToPageRequest();
            return Task.CompletedTask;
        }
    }
}
