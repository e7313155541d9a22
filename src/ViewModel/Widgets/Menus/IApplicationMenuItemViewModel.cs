using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.Model.Enums;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu;
using Workstation.Model.DTO.Plugin;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// Defines view model behaviors of MMenuItemView
    /// </summary>
    public interface IApplicationMenuItemViewModel: IMenuItemViewModel
    {
        /// <summary>
        /// Initialize IApplicationMenuItemViewModel
        /// </summary>
        /// <param name="newStatus">The main mojito status</param>
        void Initialize(MainViewModelStatus newStatus);

        /// <summary>
        /// Gets or sets the current creation mode of the view
        /// </summary>
        SmartFolder SmartFolder { get; set; }

        /// <summary>
        /// Gets or sets the current selected objects in the view
        /// </summary>
        List<IWorkstationObject> SelectedObjects { get; set; }
    
        /// <summary>
        /// Opens submenu when mouse's over
        /// </summary>
        RelayCommand<MenuDataItem> OpenContextSubmenuCommand { get; }

        /// <summary>
        /// Gets or sets the operation authorization of objects
        /// </summary>
        OperationAuthorization OperationAuthorization { get; set; }

        /// <summary>
        /// Gets flag indicating if the status has at least 1 connected environment
        /// </summary>
        bool HasConnected { get; }

        /// <summary>
        /// Gets flag indicating if Open Operation is available
        /// </summary>
        bool IsOpenOperationAvailable { get; }

        /// <summary>
        /// Gets flag indicating if selected objects are in same projects
        /// </summary>
        bool AreSelectedObjectsInSameProject { get; }

    /// <summary>
    /// Gets or sets the parent browsing node
    /// </summary>
    IWorkstationObject ParentBrowsingNode { get; set; }

        /// <summary>
        /// Folder mode and work mode change which commands are enabled.
        /// </summary>
        bool IsFolderMode { get; set; }

        /// <summary>
        /// Developer-only entries show only when this is true.
        /// </summary>
        bool IsDeveloperMode { get; }

        DossierEditorWorkMode WorkMode { get; set; }

        RelayCommand NewDossierCommand { get; }

        RelayCommand RemoveEnvCommand { get; }

        RelayCommand OpenCommand { get; }

        RelayCommand CreateDossierByClientObjectCommand { get; }

        RelayCommand NewFolderFromSelectedCommand { get; }

        RelayCommand OpenDossierFileCommand { get; }

        RelayCommand NewFolderCommand { get; }

        RelayCommand TreeViewConnectRestEnvCommand { get; }

        RelayCommand TreeViewDisconnectRestEnvCommand { get; }

        RelayCommand CloseApplicationCommand { get; }

        RelayCommand CopyToCommand { get; }

        RelayCommand MoveToCommand { get; }

        RelayCommand RenameCommand { get; }

        RelayCommand DeleteCommand { get; }

        RelayCommand AddEnvCommand { get; }

        RelayCommand GetInfoCommand { get; }

        RelayCommand NewApplicationCommand { get; }

        RelayCommand DownloadToFileCommand { get; }

        RelayCommand CopyCommand { get; }

        RelayCommand PasteCommand { get; }

        RelayCommand SelectAllCommand { get; }

        RelayCommand GetShareLinkCommand { get; }

        RelayCommand CopyLinkCommand { get; }

        RelayCommand EditEnvCommand { get; }

        RelayCommand UpdateProjectSelectionCommand { get; }

        RelayCommand ConnectRestEnvCommand { get; }

        RelayCommand DisconnectRestEnvCommand { get; }

        RelayCommand OpenInPauseModeCommand { get; }

        RelayCommand CertifyCommand { get; }

        RelayCommand DecertifyCommand { get; }

        RelayCommand ViewRelatedContentCommand { get; }

        RelayCommand ViewInBrowserCommand { get; }

        RelayCommand ManageSecurityAccessCommand { get; }
    
        RelayCommand RemoveFromLibraryCommand { get; }

        /// <summary>
        /// Gets an object containing all enviroments and registred plugins
        /// </summary>
        List<PluginEnvironmentInformationDTO> PluginEnvironmentInformation { get; }

        /// <summary>
        /// Plugin menus attached to smart folders, keyed by string.
        /// </summary>
        Dictionary<string, PluginMenuDataItem> SmartFolderMenus { get; set; }
    }
}
