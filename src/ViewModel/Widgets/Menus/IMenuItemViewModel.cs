using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Services.Menu;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// Defines view model behaviors of MenuItemView
    /// </summary>
    public interface IMenuItemViewModel: IWorkstationViewModelBase
    {
        /// <summary>
        /// Gets or sets the selected object
        /// </summary>
        IWorkstationObject SelectedObject { get; set; }

        /// <summary>
        /// Returns root menus
        /// </summary>
        List<MenuDataItem> RootMenus { get; set; }

        /// <summary>
        /// Open submenu when mouse's over
        /// </summary>
        RelayCommand<MenuDataItem> OpenTopSubmenuCommand { get; }

        /// <summary>
        /// Close window
        /// </summary>
        RelayCommand CloseWindowCommand { get; }

        /// <summary>
        /// About command
        /// </summary>
        RelayCommand AboutCommand { get; }

        /// <summary>
        /// Open online help command
        /// </summary>
        RelayCommand OnlineHelpCommand { get; }

        /// <summary>
        /// Open online privacy command
        /// </summary>
        RelayCommand OnlinePrivacyCommand { get; }

        /// <summary>
        /// Command to bring all window to front
        /// </summary>
        RelayCommand BringAllFrontCommand { get; }

        /// <summary>
        /// Command to bring selected window to front
        /// </summary>
        RelayCommand<MenuDataItem> BringFrontCommand { get; }
    }
}
