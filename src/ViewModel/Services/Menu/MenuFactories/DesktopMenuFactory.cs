/*
 * Registers the desktop window's menu entries as factory delegates keyed by MenuItems. Each
 * delegate builds a fresh MenuDataItem from a localized label, a command taken from the view model
 * given to the constructor, and optional predicate and update callbacks. The callbacks receive a
 * menu item view model when they are evaluated, narrow it to IDesktopMenuItemViewModel through
 * GetViewModel, and read its selection, smart folder, view mode and command state to decide
 * visibility or checked state. Submenus that change with state (Arrange By, Sort By, the Window
 * list, plugins and languages) are rebuilt by update callbacks through populate helpers inherited
 * from ApplicationMenuFactoryBase. Plugin menus and plugin categories are created last, after the
 * built-in entries are registered.
 */
using System;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.View.Services;
using Workstation.View.Widgets;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using System.Globalization;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
    /// <summary>
    /// Supplies the desktop-specific entries; storage in _menuItems and the shared populate helpers
    /// come from ApplicationMenuFactoryBase.
    /// </summary>
    public class DesktopMenuFactory : ApplicationMenuFactoryBase, IDesktopMenuFactory
    {
        #region Constructors

        /// <summary>
        /// Only fills _menuItems with delegates, so no MenuDataItem exists until a key is looked up
        /// and invoked, and each invocation yields a new item. Commands are read from
        /// desktopMenuItemViewModel when a delegate runs, but predicates and updates use whichever
        /// view model is passed to them at evaluation time.
        /// </summary>
        public DesktopMenuFactory(ILocalizedConstantsService localizedConstantsService,
                                  IWindowService windowService,
                                  IArrangeByService arrangeByService,
                                  ISortByService sortByService,
                                  IMessenger messenger,
                                  IPluginManager pluginManager,
                                  IDesktopMenuItemViewModel desktopMenuItemViewModel)
            : base(localizedConstantsService, windowService, arrangeByService, sortByService, messenger, pluginManager)
        {
            // File...
            _menuItems[MenuItems.File] = () => new MenuDataItem(MenuItems.File, _localizedConstantsService.FILEMENU, desktopMenuItemViewModel.OpenTopSubmenuCommand);
            // The File entries below mostly gate visibility on the matching command's
            // CanExecute(null), so a menu item appears only when its command could run right now.
            _menuItems[MenuItems.FileNewDossier] = () => new MenuDataItem(MenuItems.FileNewDossier, _localizedConstantsService.NEWDOSSIERMENU, desktopMenuItemViewModel.NewDossierCommand, icon: MenuIcon.NewDossier);
            // Same label and command as FileNewDossier, but this key adds a predicate, so this
            // variant hides itself when IsNewDossierVisible is false while the plain one has no
            // such check.
            _menuItems[MenuItems.FileNewDossierRMC] = () => new MenuDataItem(MenuItems.FileNewDossierRMC, _localizedConstantsService.NEWDOSSIERMENU, desktopMenuItemViewModel.NewDossierCommand, predicate: (vm) => IsNewDossierVisible(GetViewModel(vm)), icon: MenuIcon.NewDossier);
            _menuItems[MenuItems.FileNewFolder] = () => new MenuDataItem(MenuItems.FileNewFolder, _localizedConstantsService.NEWFOLDERMENU, desktopMenuItemViewModel.NewFolderCommand, predicate: (vm) => IsNewFolderVisible(GetViewModel(vm)), icon: MenuIcon.NewFolder);
            // Connect and disconnect use the tree-view commands here, unlike
            // EnvironmentConnectRest and EnvironmentDisconnectRest, which use
            // ConnectRestEnvCommand and DisconnectRestEnvCommand.
            _menuItems[MenuItems.FileConnectEnvironment] = () => new MenuDataItem(MenuItems.FileConnectEnvironment, _localizedConstantsService.CONNECTMENU, desktopMenuItemViewModel.TreeViewConnectRestEnvCommand, predicate: (vm) => (GetViewModel(vm)).TreeViewConnectRestEnvCommand.CanExecute(null));
            _menuItems[MenuItems.FileDisconnectEnvironment] = () => new MenuDataItem(MenuItems.FileDisconnectEnvironment, _localizedConstantsService.DisconnectMenu, desktopMenuItemViewModel.TreeViewDisconnectRestEnvCommand, predicate: (vm) => (GetViewModel(vm)).TreeViewDisconnectRestEnvCommand.CanExecute(null));
            _menuItems[MenuItems.FileCloseWindow] = () => new MenuDataItem(MenuItems.FileCloseWindow, _localizedConstantsService.CLOSEWINDOWMENU, desktopMenuItemViewModel.CloseWindowCommand);
            _menuItems[MenuItems.FileQuitApplication] = () => new MenuDataItem(MenuItems.FileQuitApplication, _localizedConstantsService.QUITMENU, desktopMenuItemViewModel.CloseApplicationCommand);
            _menuItems[MenuItems.FileNewApplicationWindow] = () => new MenuDataItem(MenuItems.FileNewApplicationWindow, _localizedConstantsService.NEWWORKSTATIONMENU, desktopMenuItemViewModel.NewApplicationCommand);
            _menuItems[MenuItems.FileDelete] = () => new MenuDataItem(MenuItems.FileDelete, _localizedConstantsService.DELETEMENU, desktopMenuItemViewModel.DeleteCommand);
            _menuItems[MenuItems.FileCopyTo] = () => new MenuDataItem(MenuItems.FileCopyTo, _localizedConstantsService.COPYTOMENU, desktopMenuItemViewModel.CopyToCommand);
            _menuItems[MenuItems.FileMoveTo] = () => new MenuDataItem(MenuItems.FileMoveTo, _localizedConstantsService.MOVEMENU, desktopMenuItemViewModel.MoveToCommand);
            // Rename needs a selection; with SelectedObject null the predicate returns false.
            _menuItems[MenuItems.FileRename] = () => new MenuDataItem(MenuItems.FileRename, _localizedConstantsService.RENAMEMENU, desktopMenuItemViewModel.RenameCommand, predicate: (vm) => (GetViewModel(vm)).SelectedObject != null);
            // Shown either while browsing the Environments smart folder or in folder mode; for
            // example, folder mode inside the Dossiers smart folder still satisfies the check.
            _menuItems[MenuItems.FileNewEnvironment] = () => new MenuDataItem(MenuItems.FileNewEnvironment, _localizedConstantsService.ADDENVIRONMENTMENU, desktopMenuItemViewModel.AddEnvCommand, predicate: (vm) => (GetViewModel(vm).SmartFolder == SmartFolder.Environments || GetViewModel(vm).IsFolderMode), icon: MenuIcon.SwitchEnvironment);
            _menuItems[MenuItems.FileProperties] = () => new MenuDataItem(MenuItems.FileProperties, _localizedConstantsService.GETINFOMENU, desktopMenuItemViewModel.GetInfoCommand, predicate: (vm) => (GetViewModel(vm)).GetInfoCommand.CanExecute(null));
            _menuItems[MenuItems.FileOpenLocalDossier] = () => new MenuDataItem(MenuItems.FileOpenLocalDossier, _localizedConstantsService.OPENLOCALDOSSIERMENU, desktopMenuItemViewModel.OpenDossierFileCommand);
            // Besides the visibility predicate, the update callback lets
            // UpdateNewFolderFromObjectMenuItem adjust the created item against the current view
            // model each time the menu is refreshed.
            _menuItems[MenuItems.FileNewFolderFromObject] = () => new MenuDataItem(MenuItems.FileNewFolderFromObject, _localizedConstantsService.NEWFOLDER_FROMOBJ_MENU, desktopMenuItemViewModel.NewFolderFromSelectedCommand, predicate: (vm) => IsNewFolderFromObjectVisible(GetViewModel(vm)), update: (vm, data) => { UpdateNewFolderFromObjectMenuItem(GetViewModel(vm), data); }, icon: MenuIcon.NewFolder);
            _menuItems[MenuItems.FileNewDossierFromObject] = () => new MenuDataItem(MenuItems.FileNewDossierFromObject, _localizedConstantsService.NEWDOSSIER_FROM_CLIENT_OBJECT_MENU, desktopMenuItemViewModel.CreateDossierByClientObjectCommand, predicate: (vm) => IsNewDossierFromObjectVisible(GetViewModel(vm)), update: (vm, data) => { UpdateNewDossierFromObjectMenuItem(GetViewModel(vm), data); }, icon: MenuIcon.NewDossier);
            _menuItems[MenuItems.FileCopyLink] = () => new MenuDataItem(MenuItems.FileCopyLink, _localizedConstantsService.CopyLink, desktopMenuItemViewModel.CopyLinkCommand, predicate: (vm) => GetViewModel(vm).CopyLinkCommand.CanExecute(null));
            _menuItems[MenuItems.FileOpen] = () => new MenuDataItem(MenuItems.FileOpen, _localizedConstantsService.OPENMENU, desktopMenuItemViewModel.OpenCommand, predicate: (vm) => GetViewModel(vm).OpenCommand.CanExecute(null));
            // The type test is false for a null selection as well as for non-dossier objects, so
            // no separate null check is needed.
            _menuItems[MenuItems.FileOpenInPauseMode] = () => new MenuDataItem(MenuItems.FileOpenInPauseMode,
                _localizedConstantsService.OpenDossierInPauseModeMenu,
                desktopMenuItemViewModel.OpenInPauseModeCommand,
                predicate: (vm) => GetViewModel(vm).SelectedObject is IDossierObject);
            // Certify and Decertify each test their own command, so which one shows, if either,
            // depends entirely on the two commands' CanExecute results for the current selection.
            _menuItems[MenuItems.FileCertify] = () => new MenuDataItem(MenuItems.FileCertify, _localizedConstantsService.CERTIFY, desktopMenuItemViewModel.CertifyCommand, predicate: (vm) => (GetViewModel(vm)).CertifyCommand.CanExecute(null), icon: MenuIcon.Certify);
            _menuItems[MenuItems.FileDecertify] = () => new MenuDataItem(MenuItems.FileDecertify, _localizedConstantsService.DECERTIFY, desktopMenuItemViewModel.DecertifyCommand, predicate: (vm) => (GetViewModel(vm)).DecertifyCommand.CanExecute(null), icon: MenuIcon.Decertify);
            _menuItems[MenuItems.FileViewRelatedContent] = () => new MenuDataItem(MenuItems.FileViewRelatedContent, _localizedConstantsService.ViewRelatedContentMenu, desktopMenuItemViewModel.ViewRelatedContentCommand, predicate: (vm) => GetViewModel(vm).ViewRelatedContentCommand.CanExecute(null));
            _menuItems[MenuItems.FileViewInBrowser] = () => new MenuDataItem(MenuItems.FileViewInBrowser, _localizedConstantsService.VIEW_IN_BROWSER_MENU, desktopMenuItemViewModel.ViewInBrowserCommand, predicate: (vm) => GetViewModel(vm).ViewInBrowserCommand.CanExecute(null));
            // The download, security-access and browser entries follow the same CanExecute gating,
            // keeping menu visibility in step with command availability.
            _menuItems[MenuItems.FileDownloadEVRELORFile] = () => new MenuDataItem(MenuItems.FileDownloadEVRELORFile, _localizedConstantsService.DOWNLOAD_EVRELOR_FILE_MENU, desktopMenuItemViewModel.DownloadToFileCommand, predicate: (vm) => GetViewModel(vm).DownloadToFileCommand.CanExecute(null));
            _menuItems[MenuItems.FileManageSecurityAccess] = () => new MenuDataItem(MenuItems.FileManageSecurityAccess, _localizedConstantsService.MANAGE_SECURITY_ACCESS_MENU, desktopMenuItemViewModel.ManageSecurityAccessCommand, predicate: (vm) => GetViewModel(vm).ManageSecurityAccessCommand.CanExecute(null));

            //Edit...
            _menuItems[MenuItems.Edit] = () => new MenuDataItem(MenuItems.Edit, _localizedConstantsService.EDITMENU, desktopMenuItemViewModel.OpenTopSubmenuCommand);
            // Copy is hidden only inside the Dossiers smart folder, and Paste below only inside
            // MyLibrary; every other smart folder value shows both.
            _menuItems[MenuItems.EditCopy] = () => new MenuDataItem(MenuItems.EditCopy, _localizedConstantsService.COPYMENU, desktopMenuItemViewModel.CopyCommand, predicate: (vm) => GetViewModel(vm).SmartFolder != SmartFolder.Dossiers);
            _menuItems[MenuItems.EditPaste] = () => new MenuDataItem(MenuItems.EditPaste, _localizedConstantsService.PASTEMENU, desktopMenuItemViewModel.PasteCommand, predicate: (vm) => GetViewModel(vm).SmartFolder != SmartFolder.MyLibrary);
            // Select All carries no predicate and uses SelectAllCommand directly.
            _menuItems[MenuItems.EditSelectAll] = () => new MenuDataItem(MenuItems.EditSelectAll, _localizedConstantsService.SELECTALLMENU, desktopMenuItemViewModel.SelectAllCommand);

            // View...
            _menuItems[MenuItems.View] = () => new MenuDataItem(MenuItems.View, _localizedConstantsService.VIEWMENU, desktopMenuItemViewModel.OpenTopSubmenuCommand);
            // Smart and folder mode share ViewModeCommand; both require HasConnected, and the
            // update marks an item checked when ViewMode matches it, so with ViewMode at
            // FolderMode only the folder entry is checked.
            _menuItems[MenuItems.ViewSmartMode] = () => new MenuDataItem(MenuItems.ViewSmartMode, _localizedConstantsService.SMARTMODEMENU, desktopMenuItemViewModel.ViewModeCommand, Visibility.Visible, "", true, true, predicate: vm => GetViewModel(vm).HasConnected, update: (vm, menu) => menu.IsChecked = GetViewModel(vm).ViewMode == ViewMode.SmartMode);
            _menuItems[MenuItems.ViewFolderMode] = () => new MenuDataItem(MenuItems.ViewFolderMode, _localizedConstantsService.FOLDERMODEMENU, desktopMenuItemViewModel.ViewModeCommand, Visibility.Visible, "", true, true, predicate: vm => GetViewModel(vm).HasConnected, update: (vm, menu) => menu.IsChecked = GetViewModel(vm).ViewMode == ViewMode.FolderMode);
            // Icon and list styles share ViewStyleCommand and are shown only when
            // AreViewMenusVisible accepts the current view mode and smart folder pair; IsChecked
            // follows ViewStyle on every refresh.
            _menuItems[MenuItems.ViewAsIcons] = () => new MenuDataItem(MenuItems.ViewAsIcons, _localizedConstantsService.ASICONSMENU, desktopMenuItemViewModel.ViewStyleCommand, Visibility.Visible, "", true, true, predicate: vm => { var dvm = GetViewModel(vm); return AreViewMenusVisible(dvm.ViewMode, dvm.SmartFolder); }, update: (vm, menu) => menu.IsChecked = GetViewModel(vm).ViewStyle == ViewStyle.AsIcons);
            _menuItems[MenuItems.ViewAsList] = () => new MenuDataItem(MenuItems.ViewAsList, _localizedConstantsService.ASLISTMENU, desktopMenuItemViewModel.ViewStyleCommand, Visibility.Visible, "", true, true, predicate: vm => { var dvm = GetViewModel(vm); return AreViewMenusVisible(dvm.ViewMode, dvm.SmartFolder); }, update: (vm, menu) => menu.IsChecked = GetViewModel(vm).ViewStyle == ViewStyle.AsList);
            // Arrange By and Sort By have no command of their own; their update callbacks rebuild
            // the child items from the current view model each time the item is refreshed.
            _menuItems[MenuItems.ViewArrangeBy] = () => new MenuDataItem(MenuItems.ViewArrangeBy, _localizedConstantsService.ARRANGEBYMENU, update: (vm, menu) => GenerateArrangeBySubMenus(GetViewModel(vm), menu));
            _menuItems[MenuItems.ViewSortBy] = () => new MenuDataItem(MenuItems.ViewSortBy, _localizedConstantsService.SORTBYMENU, update: (vm, menu) => GenerateSortBySubMenus(GetViewModel(vm), menu));

            // Tool...
            _menuItems[MenuItems.Tools] = () => new MenuDataItem(MenuItems.Tools, _localizedConstantsService.TOOLS_MENU, desktopMenuItemViewModel.OpenTopSubmenuCommand);
            // The Tools entries carry no predicate and open their tools through the matching
            // commands.
            _menuItems[MenuItems.ToolsDownloadR] = () => new MenuDataItem(MenuItems.ToolsDownloadR, _localizedConstantsService.DOWNLOAD_R_MENU, desktopMenuItemViewModel.DownloadRCommand);
            _menuItems[MenuItems.ToolsVizBuilder] = () => new MenuDataItem(MenuItems.ToolsVizBuilder, _localizedConstantsService.VizBuilderMenu, desktopMenuItemViewModel.OpenVizBuilderCommand);

            // Window...
            _menuItems[MenuItems.Window] = () => new MenuDataItem(MenuItems.Window, _localizedConstantsService.WINDOWMENU, desktopMenuItemViewModel.OpenTopSubmenuCommand, update: (vm, menu) => PopulateOpenWindowsList(menu, ((vm as IDesktopMenuItemViewModel)?.BringFrontCommand), vm.WindowId));
            // Bring All To Front uses a single command, unlike the Window entry, whose update
            // builds one item per open window from BringFrontCommand and the current WindowId.
            _menuItems[MenuItems.WindowBringAllToFront] = () => new MenuDataItem(MenuItems.WindowBringAllToFront, _localizedConstantsService.BRINGFRONTMENU, desktopMenuItemViewModel.BringAllFrontCommand);

            // Help...
            _menuItems[MenuItems.Help] = () => new MenuDataItem(MenuItems.Help, _localizedConstantsService.HELPMENU, desktopMenuItemViewModel.OpenTopSubmenuCommand);
            // The Help entries are plain command items with no predicate or update.
            _menuItems[MenuItems.HelpOnline] = () => new MenuDataItem(MenuItems.HelpOnline, _localizedConstantsService.ONLINEHELPMENU, desktopMenuItemViewModel.OnlineHelpCommand);
            _menuItems[MenuItems.HelpPrivacyPolicy] = () => new MenuDataItem(MenuItems.HelpPrivacyPolicy, _localizedConstantsService.OnlinePrivacyMenu, desktopMenuItemViewModel.OnlinePrivacyCommand);
            _menuItems[MenuItems.HelpAbout] = () => new MenuDataItem(MenuItems.HelpAbout, _localizedConstantsService.ABOUTWORKSTATIONMENU, desktopMenuItemViewModel.AboutCommand);
            _menuItems[MenuItems.HelpDossier] = () => new MenuDataItem(MenuItems.HelpDossier, _localizedConstantsService.DossierHelpMenu, desktopMenuItemViewModel.OnlineDossierHelpCommand);

            // Share...
            _menuItems[MenuItems.Share] = () => new MenuDataItem(MenuItems.Share, _localizedConstantsService.SHARE_OBJECT_MENU, desktopMenuItemViewModel.OpenTopSubmenuCommand, predicate: (vm) => IsShareVisible(GetViewModel(vm)));
            // The Share parent is gated by IsShareVisible, and its Get Link child separately by
            // GetShareLinkCommand, so the parent can appear with the child hidden.
            _menuItems[MenuItems.ShareGetLink] = () => new MenuDataItem(MenuItems.ShareGetLink, _localizedConstantsService.GET_LINK_MENU, desktopMenuItemViewModel.GetShareLinkCommand, predicate: (vm) => GetViewModel(vm).GetShareLinkCommand.CanExecute(null));

            // Environment
            _menuItems[MenuItems.EnvironmentEdit] = () => new MenuDataItem(MenuItems.EnvironmentEdit, _localizedConstantsService.EDITENVIRONMENTMENU, desktopMenuItemViewModel.EditEnvCommand, predicate: (vm) => IsEditEnvironmentVisible(GetViewModel(vm)));
            // Environment entries use the environment-specific commands; updating the project list
            // is shown only when its command can execute.
            _menuItems[MenuItems.EnvironmentUpdateProjectList] = () => new MenuDataItem(MenuItems.EnvironmentUpdateProjectList, _localizedConstantsService.UpdateProjectSelectionMenu, desktopMenuItemViewModel.UpdateProjectSelectionCommand, predicate: (vm) => GetViewModel(vm).UpdateProjectSelectionCommand.CanExecute(null));
            _menuItems[MenuItems.EnvironmentConnectRest] = () => new MenuDataItem(MenuItems.EnvironmentConnectRest, _localizedConstantsService.CONNECTMENU, desktopMenuItemViewModel.ConnectRestEnvCommand, predicate: (vm) => GetViewModel(vm).ConnectRestEnvCommand.CanExecute(null));
            // Disconnect also runs UpdateDisconnectRestEnvMenuItem on refresh so the created item
            // can be adjusted to the current environment state.
            _menuItems[MenuItems.EnvironmentDisconnectRest] = () => new MenuDataItem(MenuItems.EnvironmentDisconnectRest, _localizedConstantsService.DisconnectMenu, desktopMenuItemViewModel.DisconnectRestEnvCommand, predicate: (vm) => GetViewModel(vm).DisconnectRestEnvCommand.CanExecute(null), update: (vm, data) => { UpdateDisconnectRestEnvMenuItem(GetViewModel(vm), data); });
            // Removing an environment has no predicate.
            _menuItems[MenuItems.EnvironmentDelete] = () => new MenuDataItem(MenuItems.EnvironmentDelete, _localizedConstantsService.REMOVEENVIRONMENTMENU, desktopMenuItemViewModel.RemoveEnvCommand);

            // Reuses OpenCommand with a different label; the null-conditional makes a missing
            // selection compare as not equal to LibraryShortcut, so the item is hidden.
            _menuItems[MenuItems.LibraryOpenInBrowser] = () => new MenuDataItem(MenuItems.LibraryOpenInBrowser, _localizedConstantsService.OpenInBrowserMenuText, desktopMenuItemViewModel.OpenCommand, predicate: (vm) => GetViewModel(vm).SelectedObject?.WorkstationObjectType == ClientObjectType.LibraryShortcut);
            // Shown under the same condition as Open In Browser: the selection must be a library
            // shortcut.
            _menuItems[MenuItems.LibraryRemoveFromLibrary] = () => new MenuDataItem(MenuItems.LibraryRemoveFromLibrary, _localizedConstantsService.RemoveFromLibraryMenuText, desktopMenuItemViewModel.RemoveFromLibraryCommand, predicate: (vm) => GetViewModel(vm).SelectedObject?.WorkstationObjectType == ClientObjectType.LibraryShortcut);

            // Visibility is read from the constructor's view model each time this delegate runs,
            // while the predicate checks IsDeveloperMode on the view model passed in at
            // evaluation; both must be true for the Developer menu to show.
            _menuItems[MenuItems.Developer] = () => new MenuDataItem(MenuItems.Developer,
                                                                    _localizedConstantsService.DeveloperMenu,
                                                                    desktopMenuItemViewModel.OpenTopSubmenuCommand,
                                                                    visibility: desktopMenuItemViewModel.IsDeveloperMode ? Visibility.Visible : Visibility.Collapsed,
                                                                    predicate: vm => GetViewModel(vm).IsDeveloperMode);

            // No command; the update fills the item with the available plugin list for the window
            // identified by WindowId.
            _menuItems[MenuItems.AvailablePluginPackages] = () => new MenuDataItem(MenuItems.AvailablePluginPackages,
                                                                   _localizedConstantsService.AvailablePluginsMenu,
                                                                    update: (vm, menu) => CreateAvailablePluginMenuList(menu, GetViewModel(vm).WindowId));

            // Template-style entry: the label is the enum member name from ToString rather than a
            // localized string, there is no command, and the checked state comes from
            // pluginManager.IsEnabled for the item's SubKey, using the constructor parameter
            // rather than a field.
            _menuItems[MenuItems.PluginPackageInfo] = () => new MenuDataItem(MenuItems.PluginPackageInfo,
                                                                   MenuItems.PluginPackageInfo.ToString(),
                                                                   null, Visibility.Visible, "", true, true,
                                                                    update: (vm, menu) => menu.IsChecked = pluginManager.IsEnabled(menu.SubKey));

            // Like the plugin list, the language submenu is rebuilt by the update using the
            // current WindowId.
            _menuItems[MenuItems.SupportedLanguages] = () => new MenuDataItem(MenuItems.SupportedLanguages,
                                                                   _localizedConstantsService.AvailableLanguagesMenu,
                                                                    update: (vm, menu) => CreateAvailableLanguagesMenuList(menu, GetViewModel(vm).WindowId));

            // The update casts Tag to CultureInfo, so each language item must carry a CultureInfo
            // (or null) in Tag; any other type throws InvalidCastException at refresh.
            _menuItems[MenuItems.LanguageInfo] = () => new MenuDataItem(MenuItems.LanguageInfo,
                                                                   MenuItems.LanguageInfo.ToString(),
                                                                   null, Visibility.Visible, "", true, true,
                                                                   update: (vm, menu) => menu.IsChecked = IsLocaleSelected((CultureInfo)menu.Tag));

            // The Logs label is the enum member name, not a localized string, and the entry has no
            // command.
            _menuItems[MenuItems.Logs] = () => new MenuDataItem(MenuItems.Logs, MenuItems.Logs.ToString());
            // The log entries delegate to GetLogMenu and GetCefLogMenu, which build the items
            // themselves.
            _menuItems[MenuItems.WorkstationLog] = () => GetLogMenu();
            _menuItems[MenuItems.CefLog] = () => GetCefLogMenu();

            // Plugin menus and categories are created after every built-in key above has been
            // registered; the categories receive the same desktop view model that backs the
            // built-in commands.
            CreatePluginMenus(string.Empty);
            CreatePluginMenuCategories(desktopMenuItemViewModel, null);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Narrows the evaluation-time view model for the predicates and updates above; they
        /// dereference the result directly, so they expect vm to implement
        /// IDesktopMenuItemViewModel.
        /// </summary>
        private IDesktopMenuItemViewModel GetViewModel(IMenuItemViewModel vm)
        {
            // The as operator yields null rather than throwing when vm is of another type.
            return vm as IDesktopMenuItemViewModel;
        }

        /// <summary>
        /// Passes the current smart folder, browsing node, command and selected ArrangeBy value so
        /// the rebuilt submenu reflects the view model's state at refresh time.
        /// </summary>
        private void GenerateArrangeBySubMenus(IDesktopMenuItemViewModel vm, MenuDataItem arrangeByMenu)
        {
            // The separator delegate is passed, not a built item, so the helper can create as many
            // separators as it needs.
            PopulateArrangeBySubMenus(arrangeByMenu, vm.SmartFolder, vm.ParentBrowsingNode, vm.ArrangeByCommand, vm.ArrangeBy, _menuItems[MenuItems.Separator]);
        }

        /// <summary>
        /// Same pattern as Arrange By, with IsAscending added so the helper also receives the
        /// current sort direction.
        /// </summary>
        private void GenerateSortBySubMenus(IDesktopMenuItemViewModel vm, MenuDataItem sortByMenu)
        {
            // Current SortBy, IsAscending and the separator delegate go to the shared base helper,
            // which builds the child items.
            PopulateSortBySubMenus(sortByMenu, vm.SmartFolder, vm.ParentBrowsingNode, vm.SortByCommand, vm.SortBy, vm.IsAscending, _menuItems[MenuItems.Separator]);
        }
        #endregion
    }
}
