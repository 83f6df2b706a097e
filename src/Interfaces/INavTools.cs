using System;
using System.Threading.Tasks;

namespace dordanix.Interfaces
{
    /// <summary>
    /// Navigation used by pages through DependencyService: opens the side menu and closes a page.
    /// </summary>
    public interface INavTools
    {
        Task OpenMainMenuAsync(Type page);

        Task CloseAsync();
    }
}
