/*
 * Declares menu data builders: an awaitable environment cascade menu with its availability check,
 * and a synchronous menu built from containers, with leafMenuCommand supplied for leaf items.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.MenuFactories;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.Interfaces
{
    public interface ICascadeMenuDataService
    {
        Task<List<MenuDataItem>> GetEnvironmentCascadeMenus(ICommand leafMenuCommand);

        Task<bool> IsEnvironmentCascadeMenusAvailable();

        /// <summary>
        /// cascadeLevel is a ushort, so it cannot be negative, and it defaults to 0 when omitted.
        /// </summary>
        List<MenuDataItem> GetContainerMenus(IEnumerable<IWorkstationContainer> containers, ICommand leafMenuCommand, ushort cascadeLevel=0);
    }
}
