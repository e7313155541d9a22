/*
 * Extends the application menu view model with the full workstation menu. It covers view settings
 * paired with MenuDataItem commands, service start and stop, and user, group and role management.
 * It also covers cloud environment lifecycle, sign-in state, and dataset, hyper card and script
 * commands.
 */
using GalaSoft.MvvmLight.Command;
using Workstation.Model.Domain.Consul;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// Defines view model behaviors of MMenuItemWorkstationView
    /// </summary>
    public interface IWorkstationMenuItemViewModel: IApplicationMenuItemViewModel
    {
        RelayCommand CreateApplicationCommand { get; }

        RelayCommand SendToLibrariesCommand { get; }

        /// <summary>
        /// These view settings and commands duplicate the ones on IDesktopMenuItemViewModel. This
        /// interface inherits IApplicationMenuItemViewModel instead, so a change to one interface
        /// is not seen by the other.
        /// </summary>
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

        RelayCommand StartServiceCommand { get; }

        RelayCommand StopServiceCommand { get; }

        /// <summary>
        /// This is the only command here whose parameter is a ConsulTopologyService rather than a
        /// MenuDataItem or nothing.
        /// </summary>
        RelayCommand<ConsulTopologyService> OpenTopologyContextSubmenuCommand { get; }

        RelayCommand DeleteUsersCommand { get; }

        RelayCommand DeleteUserOrGroupCommand { get; }

        RelayCommand DeleteSecurityRolesCommand { get; }

        RelayCommand EditUserCommand { get; }

        RelayCommand EditUserGroupCommand { get; }

        RelayCommand UserActivityCommand { get; }

        RelayCommand ConnectToConsulCommand { get; }

        RelayCommand StartCloudEnvCommand { get; }

        RelayCommand StopCloudEnvCommand { get; }

        RelayCommand TerminateCloudEnvCommand { get; }

        RelayCommand CloudEnvManageCommand { get; }

        RelayCommand RestartCloudEnvCommand { get; }

        /// <summary>
        /// IsSignedIn and IsOnline are read-only, so views can bind to them but only the
        /// implementation changes them.
        /// </summary>
        bool IsSignedIn { get; }

        bool IsOnline { get; }

        RelayCommand SignInCommand { get; }

        RelayCommand SignOutCommand { get; }

        RelayCommand EditDatasetCommand { get; }

        RelayCommand RefreshDatasetCommand { get; }

        RelayCommand ScheduleDatasetCommand { get; }

        RelayCommand CreateHyperCardCommand { get; }
        RelayCommand EditHyperCardCommand { get; }
        RelayCommand CreateHyperCardFromDatasetCommand { get; }
        RelayCommand OpenScriptCommand { get; }
        RelayCommand DownloadScriptCommand { get; }
        RelayCommand UploadScriptCommand { get; }
    }
}
