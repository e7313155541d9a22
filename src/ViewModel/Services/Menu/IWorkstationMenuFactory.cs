using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;

namespace Workstation.ViewModel.Services.Menu
{
    /// <summary>
    /// Menu factory of the workstation window.
    /// </summary>
    public interface IWorkstationMenuFactory : IMenuFactoryBase
    {
    }
}
