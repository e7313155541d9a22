using Workstation.Model.Domain;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces
{
    /// <summary>
    /// Defines base members mandatory for each menu class
    /// </summary>
    public interface IDossierMenuFactory: IMenuFactoryBase
    {
         /// <summary>
        /// Gets or sets the ViewModel
        /// </summary>
        IDossierMenuItemViewModel DossierMenuItemViewModel { get; set; }
    }
}
