/*
 * Builds the menu model for the workstation window by filling the base class's `_menuItems` table
 * with factory lambdas keyed by `MenuItems` values. Each factory returns a new `MenuDataItem` that
 * pairs a localized caption with a command on the injected `workstationMenuItemViewModel`. Most
 * items also take a predicate, an update callback, or both. These callbacks receive an
 * `IMenuItemViewModel`, cast it with `GetViewModel`, and read its selection, smart folder, mode or
 * command state. Plugin action items go into `_pluginActionMenuItems`, and the constructor then
 * hands off to the base class's plugin menu builders. The private helpers at the end are the
 * visibility and text rules used by those callbacks.
 */
using System.Globalization;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;


namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
    /// <summary>
    /// Adds no public members of its own; all of its behaviour is the set of entries the
    /// constructor registers, plus the private callbacks they reference.
    /// </summary>
    public class WorkstationMenuFactory : ApplicationMenuFactoryBase, IWorkstationMenuFactory
    {
        /// <summary>
        /// Copies of two constructor arguments that are also passed unchanged to the base
        /// constructor.
        /// </summary>
        readonly IMessenger _messenger;
        readonly IPluginManager _pluginManager;


        /// <summary>
        /// Every entry is a parameterless lambda, so nothing is built here. A fresh `MenuDataItem`
        /// is created, and the localized caption read, each time a factory is invoked. Because of
        /// this, no item instance is shared between menus. Commands are taken from the
        /// `workstationMenuItemViewModel` captured here. Predicates and updates instead query the
        /// view model they are handed when evaluated, which need not be the same instance. Most
        /// lambdas dereference `GetViewModel(vm)` directly, so that argument must implement
        /// `IWorkstationMenuItemViewModel`.
        /// </summary>
        public WorkstationMenuFactory(ILocalizedConstantsService localizedConstantsService, IWindowService windowService, IArrangeByService arrangeByService, 
            ISortByService sortByService, IMessenger messenger, IPluginManager pluginManager, IWorkstationMenuItemViewModel workstationMenuItemViewModel)
            : base(localizedConstantsService, windowService, arrangeByService, sortByService, messenger, pluginManager)
        {
            _messenger = messenger;
            _pluginManager = pluginManager;

            // Top-level entries (File, Edit, View, Tools, Window, Help, Share, Developer) all bind
            // `OpenTopSubmenuCommand`; their children carry the actual actions.
            _menuItems[MenuItems.File] = () => new MenuDataItem(MenuItems.File, _localizedConstantsService.FILEMENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand);
            // Shown unconditionally, unlike the `FileNewDossierRMC` entry below. That entry binds
            // the same command and caption but is gated by `IsNewDossierVisible`.
            _menuItems[MenuItems.FileNewDossier] = () => new MenuDataItem(MenuItems.FileNewDossier, _localizedConstantsService.NEWDOSSIERMENU,
                workstationMenuItemViewModel.NewDossierCommand, icon: MenuIcon.NewDossier);
            _menuItems[MenuItems.FileNewDossierRMC] = () => new MenuDataItem(MenuItems.FileNewDossierRMC, _localizedConstantsService.NEWDOSSIERMENU,
                workstationMenuItemViewModel.NewDossierCommand, predicate: (vm => IsNewDossierVisible(GetViewModel(vm))), icon: MenuIcon.NewDossier);
            _menuItems[MenuItems.FileNewFolder] = () => new MenuDataItem(MenuItems.FileNewFolder, _localizedConstantsService.NEWFOLDERMENU,
                workstationMenuItemViewModel.NewFolderCommand, predicate: (vm => IsNewFolderVisible(GetViewModel(vm))), icon: MenuIcon.NewFolder);
            // Visibility follows `CanExecute(null)` of the tree-view connect command on the
            // evaluated view model. The bound command is the one with the same name on the
            // constructor's view model.
            _menuItems[MenuItems.FileConnectEnvironment] = () => new MenuDataItem(MenuItems.FileConnectEnvironment, _localizedConstantsService.CONNECTMENU,
                workstationMenuItemViewModel.TreeViewConnectRestEnvCommand, predicate: (vm => GetViewModel(vm).TreeViewConnectRestEnvCommand.CanExecute(null)));
            _menuItems[MenuItems.FileDisconnectEnvironment] = () => new MenuDataItem(MenuItems.FileDisconnectEnvironment, _localizedConstantsService.DisconnectMenu,
                workstationMenuItemViewModel.TreeViewDisconnectRestEnvCommand, predicate: (vm => GetViewModel(vm).TreeViewDisconnectRestEnvCommand.CanExecute(null)));
            _menuItems[MenuItems.FileCloseWindow] = () => new MenuDataItem(MenuItems.FileCloseWindow, _localizedConstantsService.CLOSEWINDOWMENU,
                workstationMenuItemViewModel.CloseWindowCommand);
            _menuItems[MenuItems.FileQuitApplication] = () => new MenuDataItem(MenuItems.FileQuitApplication, _localizedConstantsService.QUITMENU,
                workstationMenuItemViewModel.CloseApplicationCommand);
            _menuItems[MenuItems.FileNewApplicationWindow] = () => new MenuDataItem(MenuItems.FileNewApplicationWindow, _localizedConstantsService.NEWWORKSTATIONMENU,
                workstationMenuItemViewModel.NewApplicationCommand);
            // Hidden in the `UserManagement` smart folder. There, deletion goes through
            // `DeleteUsers`, `DeleteUserOrGroup` and `DeleteSecurityRoles`, which reuse the same
            // caption without a predicate.
            _menuItems[MenuItems.FileDelete] = () => new MenuDataItem(MenuItems.FileDelete, _localizedConstantsService.DELETEMENU,
                workstationMenuItemViewModel.DeleteCommand, predicate: (vm => GetViewModel(vm).SmartFolder != SmartFolder.UserManagement));
            _menuItems[MenuItems.FileCopyTo] = () => new MenuDataItem(MenuItems.FileCopyTo, _localizedConstantsService.COPYTOMENU,
                workstationMenuItemViewModel.CopyToCommand);
            _menuItems[MenuItems.FileMoveTo] = () => new MenuDataItem(MenuItems.FileMoveTo, _localizedConstantsService.MOVEMENU,
                workstationMenuItemViewModel.MoveToCommand);
            // Needs a selection and must be outside `UserManagement`. With no selection, the first
            // test fails and the smart folder is not checked.
            _menuItems[MenuItems.FileRename] = () => new MenuDataItem(MenuItems.FileRename, _localizedConstantsService.RENAMEMENU,
                workstationMenuItemViewModel.RenameCommand, predicate: (vm => GetViewModel(vm).SelectedObject != null && GetViewModel(vm).SmartFolder != SmartFolder.UserManagement));
            _menuItems[MenuItems.FileCreateApplication] = () => new MenuDataItem(MenuItems.FileCreateApplication, _localizedConstantsService.NEWAPPLICATIONMENU,
                workstationMenuItemViewModel.CreateApplicationCommand);
            // Visible when browsing the `Environments` smart folder, or whenever the view is in
            // folder mode, regardless of which folder is current.
            _menuItems[MenuItems.FileNewEnvironment] = () => new MenuDataItem(MenuItems.FileNewEnvironment, _localizedConstantsService.ADDENVIRONMENTMENU,
                workstationMenuItemViewModel.AddEnvCommand, predicate: (vm => (GetViewModel(vm).SmartFolder == SmartFolder.Environments || GetViewModel(vm).IsFolderMode)), icon: MenuIcon.SwitchEnvironment);
            // Most predicates in this table simply mirror `CanExecute(null)` of the matching
            // command, so the item disappears rather than greys out when the command cannot run.
            _menuItems[MenuItems.FileProperties] = () => new MenuDataItem(MenuItems.FileProperties, _localizedConstantsService.GETINFOMENU,
                workstationMenuItemViewModel.GetInfoCommand, predicate: (vm => GetViewModel(vm).GetInfoCommand.CanExecute(null)));
            _menuItems[MenuItems.FileOpenLocalDossier] = () => new MenuDataItem(MenuItems.FileOpenLocalDossier, _localizedConstantsService.OPENLOCALDOSSIERMENU,
                workstationMenuItemViewModel.OpenDossierFileCommand);
            // Alongside its predicate, the update callback receives both the evaluated view model
            // and the freshly built item. This lets the item be adjusted to the current selection
            // before it is shown.
            _menuItems[MenuItems.FileNewFolderFromObject] = () => new MenuDataItem(MenuItems.FileNewFolderFromObject, _localizedConstantsService.NEWFOLDER_FROMOBJ_MENU,
                workstationMenuItemViewModel.NewFolderFromSelectedCommand, predicate: (vm => IsNewFolderFromObjectVisible(GetViewModel(vm))), icon: MenuIcon.NewFolder,
                update: (vm, data) => UpdateNewFolderFromObjectMenuItem(GetViewModel(vm), data));
            // Same shape as the folder-from-object entry: a visibility rule plus an update
            // callback that tailors the built item to the selection.
            _menuItems[MenuItems.FileNewDossierFromObject] = () => new MenuDataItem(MenuItems.FileNewDossierFromObject, _localizedConstantsService.NEWDOSSIER_FROM_CLIENT_OBJECT_MENU,
                workstationMenuItemViewModel.CreateDossierByClientObjectCommand, predicate: (vm => IsNewDossierFromObjectVisible(GetViewModel(vm))), icon: MenuIcon.NewDossier,
                 update: (vm, data) => UpdateNewDossierFromObjectMenuItem(GetViewModel(vm), data));
            // The update rewrites the caption from the selected object's name; see
            // `UpdateNewHyperCardFromDatasetMenuItem`. Visibility depends only on the command's
            // `CanExecute`.
            _menuItems[MenuItems.FileNewHyperCardFromDataset] = () => new MenuDataItem(MenuItems.FileNewHyperCardFromDataset, _localizedConstantsService.NewHyperCardFromDatasetMenu,
                workstationMenuItemViewModel.CreateHyperCardFromDatasetCommand,
                predicate: (vm => GetViewModel(vm).CreateHyperCardFromDatasetCommand.CanExecute(null)), icon: MenuIcon.HyperCard,
                update: (vm, data) => UpdateNewHyperCardFromDatasetMenuItem(GetViewModel(vm), data));
            _menuItems[MenuItems.FileCopyLink] = () => new MenuDataItem(MenuItems.FileCopyLink, _localizedConstantsService.CopyLink,
                                    workstationMenuItemViewModel.CopyLinkCommand, predicate: (vm => GetViewModel(vm).CopyLinkCommand.CanExecute(null)));
            _menuItems[MenuItems.FileOpen] = () => new MenuDataItem(MenuItems.FileOpen, _localizedConstantsService.OPENMENU,
                workstationMenuItemViewModel.OpenCommand, predicate: (vm => GetViewModel(vm).OpenCommand.CanExecute(null)));
            // Uses a type test rather than a command check. A null selection fails the `is` test,
            // so the item is hidden when nothing is selected.
            _menuItems[MenuItems.FileOpenInPauseMode] = () => new MenuDataItem(MenuItems.FileOpenInPauseMode, _localizedConstantsService.OpenDossierInPauseModeMenu,
                workstationMenuItemViewModel.OpenInPauseModeCommand, predicate: (vm => GetViewModel(vm).SelectedObject is IDossierObject));
            _menuItems[MenuItems.FileCertify] = () => new MenuDataItem(MenuItems.FileCertify, _localizedConstantsService.CERTIFY,
                workstationMenuItemViewModel.CertifyCommand, predicate: (vm => GetViewModel(vm).CertifyCommand.CanExecute(null)), icon: MenuIcon.Certify);
            _menuItems[MenuItems.FileDecertify] = () => new MenuDataItem(MenuItems.FileDecertify, _localizedConstantsService.DECERTIFY,
                workstationMenuItemViewModel.DecertifyCommand, predicate: (vm => GetViewModel(vm).DecertifyCommand.CanExecute(null)), icon: MenuIcon.Decertify);
            _menuItems[MenuItems.FileViewRelatedContent] = () => new MenuDataItem(MenuItems.FileViewRelatedContent, _localizedConstantsService.ViewRelatedContentMenu,
                workstationMenuItemViewModel.ViewRelatedContentCommand, predicate: (vm => GetViewModel(vm).ViewRelatedContentCommand.CanExecute(null)));
            _menuItems[MenuItems.FileViewInBrowser] = () => new MenuDataItem(MenuItems.FileViewInBrowser, _localizedConstantsService.VIEW_IN_BROWSER_MENU,
                workstationMenuItemViewModel.ViewInBrowserCommand, predicate: (vm => GetViewModel(vm).ViewInBrowserCommand.CanExecute(null)));
            _menuItems[MenuItems.FileDownloadEVRELORFile] = () => new MenuDataItem(MenuItems.FileDownloadEVRELORFile, _localizedConstantsService.DOWNLOAD_EVRELOR_FILE_MENU,
                workstationMenuItemViewModel.DownloadToFileCommand, predicate: (vm => GetViewModel(vm).DownloadToFileCommand.CanExecute(null)));
            _menuItems[MenuItems.FileManageSecurityAccess] = () => new MenuDataItem(MenuItems.FileManageSecurityAccess, _localizedConstantsService.MANAGE_SECURITY_ACCESS_MENU,
                workstationMenuItemViewModel.ManageSecurityAccessCommand, predicate: (vm => GetViewModel(vm).ManageSecurityAccessCommand.CanExecute(null)));
            _menuItems[MenuItems.FileNewHyperCard] = () => new MenuDataItem(MenuItems.FileNewHyperCard, _localizedConstantsService.NewHyperCardMenu,
                workstationMenuItemViewModel.CreateHyperCardCommand, icon: MenuIcon.HyperCard);
            _menuItems[MenuItems.FileUploadScript] = () => new MenuDataItem(MenuItems.FileUploadScript, _localizedConstantsService.UploadScriptMenu,
                workstationMenuItemViewModel.UploadScriptCommand, icon: MenuIcon.AddScript);

            _menuItems[MenuItems.Edit] = () => new MenuDataItem(MenuItems.Edit, _localizedConstantsService.EDITMENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand);
            // Copy is hidden inside any folder `IsInSpecialSmartFolder` accepts. Paste below uses
            // the narrower `IsInMyLibrary` test, so the two can differ for the same folder.
            _menuItems[MenuItems.EditCopy] = () => new MenuDataItem(MenuItems.EditCopy, _localizedConstantsService.COPYMENU,
                workstationMenuItemViewModel.CopyCommand, predicate: (vm => !IsInSpecialSmartFolder(GetViewModel(vm).SmartFolder)));
            _menuItems[MenuItems.EditPaste] = () => new MenuDataItem(MenuItems.EditPaste, _localizedConstantsService.PASTEMENU,
                workstationMenuItemViewModel.PasteCommand, predicate: (vm => !IsInMyLibrary(GetViewModel(vm).SmartFolder)));
            _menuItems[MenuItems.EditSelectAll] = () => new MenuDataItem(MenuItems.EditSelectAll, _localizedConstantsService.SELECTALLMENU,
                workstationMenuItemViewModel.SelectAllCommand);

            _menuItems[MenuItems.View] = () => new MenuDataItem(MenuItems.View, _localizedConstantsService.VIEWMENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand);
            // Smart and folder mode share `ViewModeCommand`. The update ticks whichever entry
            // matches the evaluated view model's current `ViewMode`. Each item is rebuilt, so the
            // tick is recomputed every time.
            _menuItems[MenuItems.ViewSmartMode] = () => new MenuDataItem(MenuItems.ViewSmartMode, _localizedConstantsService.SMARTMODEMENU,
                workstationMenuItemViewModel.ViewModeCommand, isCheckable: true,
                update: (vm, menu) => { menu.IsChecked = GetViewModel(vm).ViewMode == ViewMode.SmartMode; });
            _menuItems[MenuItems.ViewFolderMode] = () => new MenuDataItem(MenuItems.ViewFolderMode, _localizedConstantsService.FOLDERMODEMENU,
                workstationMenuItemViewModel.ViewModeCommand, isCheckable: true,
                update: (vm, menu) => { menu.IsChecked = GetViewModel(vm).ViewMode == ViewMode.FolderMode; });
            // Icon and list style share `ViewStyleCommand` and are ticked the same way from
            // `ViewStyle`. Both are shown only when `AreViewMenusVisible` accepts the current mode
            // and smart folder pair.
            _menuItems[MenuItems.ViewAsIcons] = () => new MenuDataItem(MenuItems.ViewAsIcons, _localizedConstantsService.ASICONSMENU,
                workstationMenuItemViewModel.ViewStyleCommand, isCheckable: true,
                update: (vm, menu) => { menu.IsChecked = GetViewModel(vm).ViewStyle == ViewStyle.AsIcons; },
                predicate: (vm) => { var viewModel = GetViewModel(vm); return AreViewMenusVisible(viewModel.ViewMode, viewModel.SmartFolder); });
            _menuItems[MenuItems.ViewAsList] = () => new MenuDataItem(MenuItems.ViewAsList, _localizedConstantsService.ASLISTMENU,
                workstationMenuItemViewModel.ViewStyleCommand, isCheckable: true,
                update: (vm, menu) => { menu.IsChecked = GetViewModel(vm).ViewStyle == ViewStyle.AsList; },
                predicate: (vm) => { var viewModel = GetViewModel(vm); return AreViewMenusVisible(viewModel.ViewMode, viewModel.SmartFolder); });
            // Arrange-by and sort-by have no command of their own. Their submenus are generated in
            // the update callback from the evaluated view model's state.
            _menuItems[MenuItems.ViewArrangeBy] = () => new MenuDataItem(MenuItems.ViewArrangeBy, _localizedConstantsService.ARRANGEBYMENU,
                update: (vm, menu) => GenerateArrangeBySubMenus(GetViewModel(vm), menu));
            _menuItems[MenuItems.ViewSortBy] = () => new MenuDataItem(MenuItems.ViewSortBy, _localizedConstantsService.SORTBYMENU,
                update: (vm, menu) => GenerateSortBySubMenus(GetViewModel(vm), menu));

            _menuItems[MenuItems.Tools] = () => new MenuDataItem(MenuItems.Tools, _localizedConstantsService.TOOLS_MENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand);
            // Tools entries have no predicate, so they appear whenever the Tools menu is built.
            _menuItems[MenuItems.ToolsDownloadR] = () => new MenuDataItem(MenuItems.ToolsDownloadR, _localizedConstantsService.DOWNLOAD_R_MENU,
                workstationMenuItemViewModel.DownloadRCommand);
            _menuItems[MenuItems.ToolsVizBuilder] = () => new MenuDataItem(MenuItems.ToolsVizBuilder,
                _localizedConstantsService.VizBuilderMenu, workstationMenuItemViewModel.OpenVizBuilderCommand);

            // The window list is filled at update time. `?.` makes the bring-front command null,
            // rather than throwing, when the view model is not an `IWorkstationMenuItemViewModel`,
            // while `WindowId` is read from the uncast view model.
            _menuItems[MenuItems.Window] = () => new MenuDataItem(MenuItems.Window, _localizedConstantsService.WINDOWMENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand,
                update: (vm, menu) => { PopulateOpenWindowsList(menu, GetViewModel(vm)?.BringFrontCommand, vm.WindowId); });
            // Acts on all windows, in contrast to the per-window `BringFrontCommand` entries
            // generated in the Window menu's list.
            _menuItems[MenuItems.WindowBringAllToFront] = () => new MenuDataItem(MenuItems.WindowBringAllToFront,
                _localizedConstantsService.BRINGFRONTMENU, workstationMenuItemViewModel.BringAllFrontCommand);

            _menuItems[MenuItems.Help] = () => new MenuDataItem(MenuItems.Help, _localizedConstantsService.HELPMENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand);
            _menuItems[MenuItems.HelpOnline] = () => new MenuDataItem(MenuItems.HelpOnline, _localizedConstantsService.ONLINEHELPMENU,
                workstationMenuItemViewModel.OnlineHelpCommand);
            _menuItems[MenuItems.HelpPrivacyPolicy] = () => new MenuDataItem(MenuItems.HelpPrivacyPolicy, _localizedConstantsService.OnlinePrivacyMenu,
                workstationMenuItemViewModel.OnlinePrivacyCommand);
            _menuItems[MenuItems.HelpAbout] = () => new MenuDataItem(MenuItems.HelpAbout, _localizedConstantsService.ABOUTWORKSTATIONMENU,
                workstationMenuItemViewModel.AboutCommand);
            _menuItems[MenuItems.HelpDossier] = () => new MenuDataItem(MenuItems.HelpDossier, _localizedConstantsService.DossierHelpMenu,
                workstationMenuItemViewModel.OnlineDossierHelpCommand);

            // The whole Share submenu is gated by `IsShareVisible`. Inside it, Get Link is further
            // gated by its command's `CanExecute`, while Send To Library has no predicate.
            _menuItems[MenuItems.Share] = () => new MenuDataItem(MenuItems.Share, _localizedConstantsService.SHARE_OBJECT_MENU,
                workstationMenuItemViewModel.OpenTopSubmenuCommand, predicate: (vm => IsShareVisible(GetViewModel(vm))));
            _menuItems[MenuItems.ShareGetLink] = () => new MenuDataItem(MenuItems.ShareGetLink, _localizedConstantsService.GET_LINK_MENU,
                workstationMenuItemViewModel.GetShareLinkCommand, predicate: (vm => GetViewModel(vm).GetShareLinkCommand.CanExecute(null)));
            _menuItems[MenuItems.ShareSendToLibrary] = () => new MenuDataItem(MenuItems.ShareSendToLibrary, _localizedConstantsService.LibraryAccessMenu,
                workstationMenuItemViewModel.SendToLibrariesCommand);

            // The user and user-group edit entries share one caption and both appear only in the
            // `UserManagement` smart folder.
            _menuItems[MenuItems.EditUser] = () => new MenuDataItem(MenuItems.EditUser, _localizedConstantsService.EditUserOrGroupMenu,
                workstationMenuItemViewModel.EditUserCommand, predicate: (vm => GetViewModel(vm).SmartFolder == SmartFolder.UserManagement));
            _menuItems[MenuItems.EditUserGroup] = () => new MenuDataItem(MenuItems.EditUserGroup, _localizedConstantsService.EditUserOrGroupMenu,
                workstationMenuItemViewModel.EditUserGroupCommand, predicate: (vm => GetViewModel(vm).SmartFolder == SmartFolder.UserManagement));
            // The three delete entries below have no predicate; each differs from the others only
            // by its key and command.
            _menuItems[MenuItems.DeleteUsers] = () => new MenuDataItem(MenuItems.DeleteUsers, _localizedConstantsService.DELETEMENU,
                workstationMenuItemViewModel.DeleteUsersCommand);
            _menuItems[MenuItems.DeleteUserOrGroup] = () => new MenuDataItem(MenuItems.DeleteUserOrGroup, _localizedConstantsService.DELETEMENU,
                workstationMenuItemViewModel.DeleteUserOrGroupCommand);
            _menuItems[MenuItems.DeleteSecurityRoles] = () => new MenuDataItem(MenuItems.DeleteSecurityRoles, _localizedConstantsService.DELETEMENU,
                workstationMenuItemViewModel.DeleteSecurityRolesCommand);
            _menuItems[MenuItems.UserActivity] = () => new MenuDataItem(MenuItems.UserActivity,
                _localizedConstantsService.USER_ACTIVITY_MENU, workstationMenuItemViewModel.UserActivityCommand);

            // Topology service start/stop reuse the cloud start/stop captions but bind the service
            // commands.
            _menuItems[MenuItems.TopologyServiceStart] = () => new MenuDataItem(MenuItems.TopologyServiceStart,
                _localizedConstantsService.START_CLOUD_MENU, workstationMenuItemViewModel.StartServiceCommand);
            _menuItems[MenuItems.TopologyServiceStop] = () => new MenuDataItem(MenuItems.TopologyServiceStop,
                _localizedConstantsService.STOP_CLOUD_MENU, workstationMenuItemViewModel.StopServiceCommand);

            _menuItems[MenuItems.EnvironmentEdit] = () => new MenuDataItem(MenuItems.EnvironmentEdit,
                _localizedConstantsService.EDITENVIRONMENTMENU, workstationMenuItemViewModel.EditEnvCommand,
                predicate: (vm => IsEditEnvironmentVisible(GetViewModel(vm))));
            _menuItems[MenuItems.EnvironmentUpdateProjectList] = () => new MenuDataItem(MenuItems.EnvironmentUpdateProjectList,
                _localizedConstantsService.UpdateProjectSelectionMenu, workstationMenuItemViewModel.UpdateProjectSelectionCommand,
                predicate: (vm => GetViewModel(vm).UpdateProjectSelectionCommand.CanExecute(null)));
            _menuItems[MenuItems.EnvironmentConnectRest] = () => new MenuDataItem(MenuItems.EnvironmentConnectRest,
                _localizedConstantsService.CONNECTMENU, workstationMenuItemViewModel.ConnectRestEnvCommand,
                predicate: (vm => GetViewModel(vm).ConnectRestEnvCommand.CanExecute(null)));
            // Besides the `CanExecute` gate, the update callback lets the disconnect item be
            // adjusted from the evaluated view model before display.
            _menuItems[MenuItems.EnvironmentDisconnectRest] = () => new MenuDataItem(MenuItems.EnvironmentDisconnectRest,
                _localizedConstantsService.DisconnectMenu, workstationMenuItemViewModel.DisconnectRestEnvCommand,
                predicate: (vm => GetViewModel(vm).DisconnectRestEnvCommand.CanExecute(null)),
                update: (vm, data) => UpdateDisconnectRestEnvMenuItem(GetViewModel(vm), data));
            _menuItems[MenuItems.EnvironmentConnectConsul] = () => new MenuDataItem(MenuItems.EnvironmentConnectConsul,
                _localizedConstantsService.ConnectToConsulMenu, workstationMenuItemViewModel.ConnectToConsulCommand,
                predicate: (vm => GetViewModel(vm).ConnectToConsulCommand.CanExecute(null)));
            // Removal has no predicate and shows whenever a menu lists this key.
            _menuItems[MenuItems.EnvironmentDelete] = () => new MenuDataItem(MenuItems.EnvironmentDelete, _localizedConstantsService.REMOVEENVIRONMENTMENU,
                workstationMenuItemViewModel.RemoveEnvCommand);
            // The four cloud lifecycle entries differ only in caption, command and icon, and none
            // has a predicate.
            _menuItems[MenuItems.CloudStart] = () => new MenuDataItem(MenuItems.CloudStart,
                _localizedConstantsService.START_CLOUD_MENU, workstationMenuItemViewModel.StartCloudEnvCommand, icon: MenuIcon.StartCloud);
            _menuItems[MenuItems.CloudStop] = () => new MenuDataItem(MenuItems.CloudStop,
                _localizedConstantsService.STOP_CLOUD_MENU, workstationMenuItemViewModel.StopCloudEnvCommand, icon: MenuIcon.StopCloud);
            _menuItems[MenuItems.CloudReStart] = () => new MenuDataItem(MenuItems.CloudReStart,
                _localizedConstantsService.RESTART_CLOUD_MENU, workstationMenuItemViewModel.RestartCloudEnvCommand, icon: MenuIcon.RestartCloud);
            _menuItems[MenuItems.CloudTerminate] = () => new MenuDataItem(MenuItems.CloudTerminate,
                _localizedConstantsService.TERMINATE_CLOUD_MENU, workstationMenuItemViewModel.TerminateCloudEnvCommand, icon: MenuIcon.TerminateCloud);
            // Connecting to a cloud environment binds the general `OpenCommand` under the connect
            // caption. `LibraryOpenInBrowser` below reuses the same command under another caption.
            _menuItems[MenuItems.CloudConnect] = () => new MenuDataItem(MenuItems.CloudConnect,
                _localizedConstantsService.CONNECTMENU, workstationMenuItemViewModel.OpenCommand);
            // Gated only by the management command's `CanExecute`.
            _menuItems[MenuItems.CloudManagement] = () => new MenuDataItem(MenuItems.CloudManagement,
                _localizedConstantsService.CLOUD_ENVIRONMENT_MANAGEMENT_MENU, workstationMenuItemViewModel.CloudEnvManageCommand,
                predicate: (vm => GetViewModel(vm).CloudEnvManageCommand.CanExecute(null)));
            // With no selection, `?.` yields null, which is not equal to `LibraryShortcut`, so the
            // item is hidden instead of throwing. The remove entry below uses the same test.
            _menuItems[MenuItems.LibraryOpenInBrowser] = () => new MenuDataItem(MenuItems.LibraryOpenInBrowser, _localizedConstantsService.OpenInBrowserMenuText,
                workstationMenuItemViewModel.OpenCommand, predicate: (vm => GetViewModel(vm).SelectedObject?.WorkstationObjectType == ClientObjectType.LibraryShortcut));
            _menuItems[MenuItems.LibraryRemoveFromLibrary] = () => new MenuDataItem(MenuItems.LibraryRemoveFromLibrary, _localizedConstantsService.RemoveFromLibraryMenuText,
                workstationMenuItemViewModel.RemoveFromLibraryCommand, predicate: (vm => GetViewModel(vm).SelectedObject?.WorkstationObjectType == ClientObjectType.LibraryShortcut));
            // Visibility comes from `IsEditDatasetVisible`, which combines the open-operation
            // flag, a selection and the `Dataset` object type.
            _menuItems[MenuItems.DatasetEdit] = () => new MenuDataItem(MenuItems.DatasetEdit,
                _localizedConstantsService.EDIT_DATASET_MENU, workstationMenuItemViewModel.EditDatasetCommand,
                predicate: (vm => IsEditDatasetVisible(GetViewModel(vm))), icon: MenuIcon.NewDataset);
            // Refresh and schedule use helpers that also require the matching command's
            // `CanExecute`.
            _menuItems[MenuItems.DatasetRefresh] = () => new MenuDataItem(MenuItems.DatasetRefresh,
                _localizedConstantsService.REFRESH_DATASET_MENU, workstationMenuItemViewModel.RefreshDatasetCommand,
                predicate: (vm => IsRefreshDatasetVisible(GetViewModel(vm))));
            _menuItems[MenuItems.DatasetSchedule] = () => new MenuDataItem(MenuItems.DatasetSchedule,
                _localizedConstantsService.SCHEDULE_DATASET_MENU, workstationMenuItemViewModel.ScheduleDatasetCommand,
                predicate: (vm => IsScheduleDatasetVisible(GetViewModel(vm))));
            // Script open and download are gated by helpers that check for a null view model
            // before looking at the selection.
            _menuItems[MenuItems.ScriptOpen] = () => new MenuDataItem(MenuItems.ScriptOpen,
                _localizedConstantsService.OpenScriptMenu, workstationMenuItemViewModel.OpenScriptCommand,
                predicate: (vm => IsOpenScriptVisible(GetViewModel(vm))));
            _menuItems[MenuItems.ScriptDownload] = () => new MenuDataItem(MenuItems.ScriptDownload,
                 _localizedConstantsService.DownloadScriptMenu, workstationMenuItemViewModel.DownloadScriptCommand,
                predicate: (vm => IsDownloadScriptVisible(GetViewModel(vm))));

            // Developer mode
            _menuItems[MenuItems.Developer] = () => new MenuDataItem(MenuItems.Developer, _localizedConstantsService.DeveloperMenu,
                workstationMenuItemViewModel.OpenTopSubmenuCommand, visibility: (workstationMenuItemViewModel.IsDeveloperMode ?
                    Visibility.Visible : Visibility.Collapsed), predicate: (vm => GetViewModel(vm).IsDeveloperMode));

            // No command; the plugin list is built into this item at update time for the evaluated
            // view model's `WindowId`.
            _menuItems[MenuItems.AvailablePluginPackages] = () => new MenuDataItem(MenuItems.AvailablePluginPackages,
                _localizedConstantsService.AvailablePluginsMenu, null, update: (vm, menu) => { CreateAvailablePluginMenuList(menu, GetViewModel(vm).WindowId); });
            // Template for one plugin entry: its caption is the enum name, and its tick comes from
            // the plugin manager's enabled state for the item's `SubKey`. It uses the captured
            // constructor argument `pluginManager`, not the field.
            _menuItems[MenuItems.PluginPackageInfo] = () => new MenuDataItem(MenuItems.PluginPackageInfo,
                MenuItems.PluginPackageInfo.ToString(), null, isCheckable: true, update: (vm, menu) => { menu.IsChecked = pluginManager.IsEnabled(menu.SubKey); });
            // No command; the language list is built into this item at update time for the
            // evaluated view model's window.
            _menuItems[MenuItems.SupportedLanguages] = () => new MenuDataItem(MenuItems.SupportedLanguages,
                _localizedConstantsService.AvailableLanguagesMenu, null, update: (vm, menu) => { CreateAvailableLanguagesMenuList(menu, GetViewModel(vm).WindowId); });
            // The update casts `Tag` to `CultureInfo`, so any item built from this entry must
            // carry a `CultureInfo` in `Tag` by the time the update runs.
            _menuItems[MenuItems.LanguageInfo] = () => new MenuDataItem(MenuItems.LanguageInfo,
                MenuItems.LanguageInfo.ToString(), null, isCheckable: true, update: (vm, menu) => { menu.IsChecked = IsLocaleSelected((CultureInfo)menu.Tag); });

            // A plain container keyed and captioned by the enum name, with no command.
            _menuItems[MenuItems.Logs] = () => new MenuDataItem(MenuItems.Logs, MenuItems.Logs.ToString());
            // The log entries delegate to dedicated builders instead of constructing a
            // `MenuDataItem` inline.
            _menuItems[MenuItems.WorkstationLog] = () => GetLogMenu();
            _menuItems[MenuItems.CefLog] = () => GetCefLogMenu();

            #region Plugins menus

            // Plugin actions menu items

            _pluginActionMenuItems[PluginActions.EditCard] = (vmId, menuId, dto) => new PluginMenuDataItem(dto.PackageId, vmId, menuId,
                _localizedConstantsService.EDITMENU, dto, messenger, workstationMenuItemViewModel.EditHyperCardCommand,
                icon: MenuIcon.HyperCard, predicate: (vm => GetViewModel(vm).SelectedObject?.WorkstationObjectType == ClientObjectType.HyperCard));

            // These run only after every fixed entry and the plugin action factory above have been
            // registered in the constructor.
            CreatePluginMenus();
            CreatePluginMenuCategories(workstationMenuItemViewModel);

            #endregion
        }


        /// <summary>
        /// Uses `as`, so any view model that does not implement `IWorkstationMenuItemViewModel`
        /// yields null instead of an exception.
        /// </summary>
        IWorkstationMenuItemViewModel GetViewModel(IMenuItemViewModel vm) => vm as IWorkstationMenuItemViewModel;

        /// <summary>
        /// Forwards the evaluated view model's state to the base class's arrange-by builder. The
        /// separator factory is looked up from `_menuItems` on each call. It is not registered in
        /// this constructor, so it must already be present when the update runs.
        /// </summary>
        void GenerateArrangeBySubMenus(IWorkstationMenuItemViewModel vm, MenuDataItem arrangeByMenu)
        {
            PopulateArrangeBySubMenus(arrangeByMenu, vm.SmartFolder, vm.ParentBrowsingNode, vm.ArrangeByCommand,
                vm.ArrangeBy, _menuItems[MenuItems.Separator]);
        }

        /// <summary>
        /// Mirrors the arrange-by builder and additionally passes `IsAscending` so the sort
        /// direction can be reflected.
        /// </summary>
        void GenerateSortBySubMenus(IWorkstationMenuItemViewModel vm, MenuDataItem sortByMenu)
        {
            PopulateSortBySubMenus(sortByMenu, vm.SmartFolder, vm.ParentBrowsingNode, vm.SortByCommand,
                vm.SortBy, vm.IsAscending, _menuItems[MenuItems.Separator]);
        }

        /// <summary>
        /// Unlike the other helpers below, it does not test `vm` for null. For example, a selected
        /// dataset with `IsOpenOperationAvailable` false is hidden, and so is an available open
        /// operation with a non-dataset selection.
        /// </summary>
        bool IsEditDatasetVisible(IWorkstationMenuItemViewModel vm)
        {
            return vm.IsOpenOperationAvailable && vm.SelectedObject != null &&
                vm.SelectedObject.WorkstationObjectType == ClientObjectType.Dataset;
        }

        /// <summary>
        /// The `&amp;&amp;` chain stops at the first false test, so
        /// `RefreshDatasetCommand.CanExecute` is consulted only when a view model exists, opening
        /// is available and something is selected.
        /// </summary>
        bool IsRefreshDatasetVisible(IWorkstationMenuItemViewModel vm)
        {
            return vm != null && vm.IsOpenOperationAvailable && vm.SelectedObject != null &&
                    vm.RefreshDatasetCommand.CanExecute(null);
        }

        /// <summary>
        /// Same chain as refresh, ending with the schedule command's `CanExecute`.
        /// </summary>
        bool IsScheduleDatasetVisible(IWorkstationMenuItemViewModel vm)
        {
            return vm != null && vm.IsOpenOperationAvailable && vm.SelectedObject != null &&
                    vm.ScheduleDatasetCommand.CanExecute(null);
        }

        /// <summary>
        /// With no selection, the item keeps the caption it was built with. Otherwise the localized
        /// text is used as a format string and the truncated name of the selected object is
        /// inserted.
        /// </summary>
        void UpdateNewHyperCardFromDatasetMenuItem(IWorkstationMenuItemViewModel vm, MenuDataItem data)
        {
            if (vm.SelectedObject != null)
            {
                data.Text = string.Format(_localizedConstantsService.NewHyperCardFromDatasetMenu, vm.SelectedObject.Name.TruncateString());
            }
        }

        /// <summary>
        /// No open-operation check here, unlike the dataset helpers; a selection and the command's
        /// `CanExecute` are enough.
        /// </summary>
        bool IsOpenScriptVisible(IWorkstationMenuItemViewModel vm)
        {
            return vm != null && vm.SelectedObject != null && vm.OpenScriptCommand.CanExecute(null);
        }

        /// <summary>
        /// Same rule as `IsOpenScriptVisible`, applied to the download command.
        /// </summary>
        bool IsDownloadScriptVisible(IWorkstationMenuItemViewModel vm)
        {
            return vm != null && vm.SelectedObject != null && vm.DownloadScriptCommand.CanExecute(null);
        }
    }
}
