/*
 * Extends the application menu view model with view settings. View mode, view style, sort by and
 * arrange by are each paired with a command taking the chosen MenuDataItem, alongside an ascending
 * flag and three parameterless commands.
 */
using GalaSoft.MvvmLight.Command;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Enums;
using Workstation.Model.Domain.Plugin;

namespace Workstation.ViewModel.Widgets.Menus
{
    public interface IDesktopMenuItemViewModel: IApplicationMenuItemViewModel
    {
        ViewMode ViewMode { get; set; }

        RelayCommand<MenuDataItem> ViewModeCommand { get; }

        ViewStyle ViewStyle { get; set; }

        RelayCommand<MenuDataItem> ViewStyleCommand { get; }
    
        SortBy SortBy { get; set; }

        RelayCommand<MenuDataItem> SortByCommand { get; }
    
        ArrangeBy ArrangeBy { get; set; }

        RelayCommand<MenuDataItem> ArrangeByCommand { get; }

        bool IsAscending { get; set; }

        RelayCommand DownloadRCommand { get; }

        RelayCommand OpenVizBuilderCommand { get; }

        RelayCommand OnlineDossierHelpCommand { get; }
    }
}
