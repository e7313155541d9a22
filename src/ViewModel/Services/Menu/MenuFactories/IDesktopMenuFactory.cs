using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
    /// <summary>
    /// Menu factory of the desktop edition's window.
    /// </summary>
    public interface IDesktopMenuFactory : IMenuFactoryBase
    {
    }
}
