/*
 * Declares one call that takes a menu view model and an existing context menu list and returns a
 * refreshed list.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Windows;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.Interfaces
{
    public interface IMenuServices
    {
        List<MenuDataItem> RefreshMenus(IMenuItemViewModel menuItemVM, List<MenuDataItem> contextMenu);
    }
}
