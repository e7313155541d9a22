/*
 * Extends the base menu view model with a window info key, a package id and one command.
 */
using GalaSoft.MvvmLight.Command;

namespace Workstation.ViewModel.Widgets.Menus
{
    public interface IPluginBrowserMenuItemViewModel: IMenuItemViewModel
    {
        string WindowInfoKey { get; set; }

        string PackageId { get; set; }

        RelayCommand CreateHyperCardCommand { get; }
    }
}
