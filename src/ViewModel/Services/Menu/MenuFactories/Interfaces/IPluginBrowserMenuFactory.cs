using Workstation.Model.Domain;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces
{
    /// <summary>
    /// Defines base members mandatory for each menu class
    /// </summary>
    public interface IPluginBrowserMenuFactory: IMenuFactoryBase
    {
        /// <summary>
        /// Read-only: the factory builds menus for this view model and does not replace it.
        /// </summary>
        IPluginBrowserMenuItemViewModel PluginBrowserMenuItemViewModel { get; }
    }
}
