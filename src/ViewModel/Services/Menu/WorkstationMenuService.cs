/*
 * Builds the application's menus as trees of MenuDataItem objects, taking every item from a single
 * menu factory by its MenuItems key. The main menu and each context menu follow the same path:
 * create an item or an empty MenuList, add factory items into named sections, nest any submenus,
 * let the plugin helpers of MenuServicesBase add their entries, then call ExtractChildren or
 * PopulateChildrenMenus to produce what callers receive. Submenus such as Logs and Share are
 * finished with ExtractChildren before they are attached to their parent. The only state shared
 * between calls is the factory, which is built once in the constructor.
 */
using System.Collections.Generic;
using Workstation.Model.Enums;
using Workstation.View.Services;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.Enums;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils.Extensions;

namespace Workstation.ViewModel.Services.Menu
{
	/// <summary>
	/// Constructs menus/submenus in a hierarchical order. Also associates the commands
	/// with the MenuDataItems.
	/// </summary>
	public class WorkstationMenuService : MenuServicesBase
	{
        /// <summary>
        /// Assigned only in the constructor and used by every public method, so each menu item this
        /// service hands out comes from this one factory instance, which was built with the same
        /// view model and services.
        /// </summary>
        private IWorkstationMenuFactory _menuFactory;

		/// <summary>
		/// pluginManager is passed both to the base class, whose plugin helpers use it, and to the
		/// factory. The other services are not used by this class itself and are only forwarded to
		/// the factory.
		/// </summary>
		public WorkstationMenuService(IWorkstationMenuItemViewModel viewModel,
                                      ILocalizedConstantsService localizedConstantsService,
                                      IWindowService windowService,
									  IArrangeByService arrangeByService,
									  ISortByService sortByService,
                                      IMessenger messenger,
                                      IPluginManager pluginManager)
            : base(pluginManager)
		{
            // Only viewModel is checked here, and the check runs before the factory is built. The
            // remaining constructor arguments are forwarded without any check in this class.
            viewModel.EnsureObjectNotNull(nameof(viewModel));
            // The factory is created here from a concrete type rather than injected, so replacing
            // it means changing this line.
            _menuFactory = new MenuFactories.WorkstationMenuFactory(localizedConstantsService, windowService, arrangeByService, sortByService, messenger, pluginManager, viewModel);
		}

        /// <summary>
        /// Returns seven built-in top-level menus in the order File, Edit, View, Tools, Window,
        /// Help, Developer, plus anything the two plugin passes add. Each menu is a factory item
        /// whose MenuList is filled section by section. Within a section, items are added in the
        /// order the calls appear.
        /// </summary>
        public List<MenuDataItem> GetTopMenus()
        {
            //File
            MenuDataItem topFileMenu = _menuFactory.GetMenu(MenuItems.File);
            // The File menu's Main section gets three "new" entries, taken from the factory by key
            // like every other item.
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewDossierFromObject));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewFolderFromObject));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewEnvironment));

            // Six creation entries, all in the Create section of the File menu.
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileCreateApplication));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewFolder));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewDossier));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewHyperCard));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileUploadScript));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewApplicationWindow));

            // The rest of the File menu spreads across the Execute, Info, Actions, Edit and Other
            // sections, with one or two items in each.
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileOpenLocalDossier));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileCopyTo));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileMoveTo));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.FileRename));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.FileDelete));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Other, _menuFactory.GetMenu(MenuItems.FileCloseWindow));
            topFileMenu.MenuList.AddItemToSection(MenuSectionType.Other, _menuFactory.GetMenu(MenuItems.FileQuitApplication));

            //Edit
            MenuDataItem topEditMenu = _menuFactory.GetMenu(MenuItems.Edit);
            // All three Edit menu items go into a single section, the Edit section.
            topEditMenu.MenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditCopy));
            topEditMenu.MenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditPaste));
            topEditMenu.MenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditSelectAll));

            //View
            MenuDataItem topViewMenu = _menuFactory.GetMenu(MenuItems.View);
            // The two mode items go in Main and the two presentation items in Info. ArrangeBy and
            // SortBy go in Actions; GetPanelContextMenu also uses these two keys and requests its
            // own items from the factory.
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewSmartMode));
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewFolderMode));
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.ViewAsIcons));
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.ViewAsList));
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ViewArrangeBy));
            topViewMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ViewSortBy));

            //Tools
            MenuDataItem topToolsMenu = _menuFactory.GetMenu(MenuItems.Tools);
            // The Tools menu splits its two entries between the Main and Other sections.
            topToolsMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ToolsDownloadR));
            topToolsMenu.MenuList.AddItemToSection(MenuSectionType.Other, _menuFactory.GetMenu(MenuItems.ToolsVizBuilder));

            //Window
            MenuDataItem topWindowMenu = _menuFactory.GetMenu(MenuItems.Window);
            // The Window menu holds a single entry.
            topWindowMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.WindowBringAllToFront));

            //Help
            MenuDataItem topHelpMenu = _menuFactory.GetMenu(MenuItems.Help);
            // All four Help entries share the Main section.
            topHelpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpOnline));
            topHelpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpDossier));
            topHelpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpPrivacyPolicy));
            topHelpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpAbout));

            //Developer
            MenuDataItem topDeveloperMenu = _menuFactory.GetMenu(MenuItems.Developer);
            // The Developer menu gets two Main entries and, in Other, the nested Logs submenu
            // built below. This is the only second level of nesting in the main menu.
            topDeveloperMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.AvailablePluginPackages));
            topDeveloperMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.SupportedLanguages));
            // The Logs submenu is a separate factory item, and its MenuList is filled before it is
            // attached.
            MenuDataItem topLogMenu = _menuFactory.GetMenu(MenuItems.Logs);
            topLogMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.WorkstationLog));
            topLogMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.CefLog));
            // ExtractChildren runs on the nested Logs menu before it is added to Developer. The
            // loop near the end of the method calls ExtractChildren only on the top-level items.
            // GetDefaultMenu uses the same order for its Share submenu.
            topLogMenu.ExtractChildren();
            // The finished Logs item is placed in the Other section of the Developer menu, after
            // the two Main entries.
            topDeveloperMenu.MenuList.AddItemToSection(MenuSectionType.Other, topLogMenu);

            // This list fixes the order of the built-in top-level menus before any plugin entries
            // are merged in.
            List<MenuDataItem> topLevelMenuList = new List<MenuDataItem>()
            { topFileMenu, topEditMenu, topViewMenu, topToolsMenu, topWindowMenu, topHelpMenu, topDeveloperMenu };

            // Both plugin passes return a list that replaces the local one, and the second pass
            // receives the first pass's result. Swapping these two calls changes what each pass
            // sees.
            topLevelMenuList = base.PopulatePluginTopMenuCategories(topLevelMenuList, _menuFactory);
            topLevelMenuList = base.PopulatePluginTopMenus(topLevelMenuList, _menuFactory);
            // ExtractChildren runs on each entry only after both plugin passes, so it covers the
            // list exactly as they left it, including any top-level items they added.
            foreach (var item in topLevelMenuList)
                item.ExtractChildren();

            return topLevelMenuList;
        }

        /// <summary>
        /// Delegates entirely to the base class, passing the shared factory. The result is keyed by
        /// string; this class adds no built-in items.
        /// </summary>
        public Dictionary<string, PluginMenuDataItem> GetSmartFolderMenus()
        {
            return base.PopulatePluginSmartFolderMenus(_menuFactory);
        }

        /// <summary>
		/// Get the menu for an item.
		/// </summary>
		public MenuDataItem GetMenu(MenuItems menu)
        {
            // Returns one factory item as it comes. No sections are filled, no plugin pass runs
            // and no children are extracted, unlike the other Get methods.
            return _menuFactory.GetMenu(menu);
        }

        /// <summary>
        /// Context menus below share one pattern: an empty MenuList, built-in items added to
        /// sections, a plugin pass for an object type, then PopulateChildrenMenus to turn the
        /// sections into the returned list.
        /// </summary>
        public List<MenuDataItem> GetTopologyServiceMenus()
        {
            MenuList topologyContextMenuList = new MenuList();
            // Stop is added before Start and into a different section; the two keys are placed in
            // the Share and Actions sections exactly as written.
            topologyContextMenuList.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.TopologyServiceStop));
            topologyContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.TopologyServiceStart));

            // The object type is fixed here rather than passed in. The plugin helper is called for
            // its effect on the list, and nothing is taken from a return value.
            base.PopulatePluginContextMenus(topologyContextMenuList, ClientObjectType.TopologyService, _menuFactory);
            return topologyContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Builds the menu for a single user or group entry. The caller's clientType decides which
        /// plugin items are added.
        /// </summary>
        public List<MenuDataItem> GetUserMgmtContextMenu(ClientObjectType clientType)
        {
            MenuList userContextMenuList = new MenuList();
            // EditUser is the only entry in Execute; Properties and UserActivity share Info, and
            // the delete entry goes in Edit.
            userContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.EditUser));
            userContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            userContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.UserActivity));
            userContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.DeleteUserOrGroup));

            base.PopulatePluginContextMenus(userContextMenuList, clientType, _menuFactory);
            return userContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Unlike GetUserMgmtContextMenu, this takes no object type and skips the plugin pass, so
        /// it always returns exactly the two built-in entries after PopulateChildrenMenus.
        /// </summary>
        public List<MenuDataItem> GetUsersMgmtContextMenu()
        {
            MenuList usersContextMenuList = new MenuList();
            usersContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            usersContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.DeleteUsers));

            return usersContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Same layout as the single-user menu, with EditUserGroup in place of EditUser and without
        /// UserActivity.
        /// </summary>
        public List<MenuDataItem> GetUserGroupMgmtContextMenu(ClientObjectType clientType)
        {
            MenuList userGroupContextMenuList = new MenuList();
            // The group edit entry takes Execute; Properties goes in Info and the shared
            // DeleteUserOrGroup key in Edit.
            userGroupContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.EditUserGroup));
            userGroupContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            userGroupContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.DeleteUserOrGroup));

            base.PopulatePluginContextMenus(userGroupContextMenuList, clientType, _menuFactory);
            return userGroupContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Properties and DeleteSecurityRoles, followed by plugin items for clientType.
        /// </summary>
        public List<MenuDataItem> GetSecurityRoleMgmtContextMenu(ClientObjectType clientType)
        {
            MenuList roleContextMenuList = new MenuList();
            roleContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            // Uses the same delete key as GetSecurityRolesMgmtContextMenu; the two methods differ
            // only in this one's plugin pass.
            roleContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.DeleteSecurityRoles));

            base.PopulatePluginContextMenus(roleContextMenuList, clientType, _menuFactory);
            return roleContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// No plugin pass here, so the result holds only Properties and DeleteSecurityRoles.
        /// </summary>
        public List<MenuDataItem> GetSecurityRolesMgmtContextMenu()
        {
            MenuList rolesContextMenuList = new MenuList();
            rolesContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            rolesContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.DeleteSecurityRoles));

            return rolesContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Menu for the empty area of a panel. Its plugin pass always uses
        /// ClientObjectType.Default.
        /// </summary>
        public List<MenuDataItem> GetPanelContextMenu()
        {
            MenuList panelContextMenuList = new MenuList();
            // Uses the FileNewDossierRMC key here, while the File menu uses FileNewDossier, so the
            // two entries can be configured independently in the factory.
            panelContextMenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewDossierRMC));
            panelContextMenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewFolder));
            panelContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ViewArrangeBy));
            panelContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ViewSortBy));
            panelContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditPaste));
            panelContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditSelectAll));

            // The panel has no object of its own, so the Default type selects the plugin items.
            base.PopulatePluginContextMenus(panelContextMenuList, ClientObjectType.Default, _menuFactory);
            return panelContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// objType may be null. For example, GetTreeViewContextMenu(null) returns only the connect
        /// and disconnect entries, while a non-null value also receives plugin items for that type.
        /// </summary>
        public List<MenuDataItem> GetTreeViewContextMenu(ClientObjectType? objType)
        {
            MenuList treeContextMenuList = new MenuList();
            treeContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileConnectEnvironment));
            treeContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileDisconnectEnvironment));

            // Without this check, objType.Value would throw InvalidOperationException when objType
            // is null.
            if (objType != null)
                base.PopulatePluginContextMenus(treeContextMenuList, objType.Value, _menuFactory);
            return treeContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Menu for a REST environment node. It fills four sections before the plugin pass.
        /// </summary>
        public List<MenuDataItem> GetRestEnvironmentContextMenu(ClientObjectType clientType)
        {
            MenuList treeViewEnvContextMenuList = new MenuList();
            // Connect and disconnect share Main; edit and project-list refresh go in Execute.
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.EnvironmentConnectRest));
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.EnvironmentDisconnectRest));
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.EnvironmentEdit));
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.EnvironmentUpdateProjectList));
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            // Properties and the Consul connection entry share Info; delete goes alone in Edit.
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.EnvironmentConnectConsul));
            treeViewEnvContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EnvironmentDelete));

            base.PopulatePluginContextMenus(treeViewEnvContextMenuList, clientType, _menuFactory);
            return treeViewEnvContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Menu for a cloud environment. Connect is in Main, Properties in Info, and the five
        /// lifecycle and management entries in Actions.
        /// </summary>
        public List<MenuDataItem> GetCloudEnvironmentContextMenu(ClientObjectType clientType)
        {
            MenuList cloudEnvContextMenuList = new MenuList();
            // CloudConnect is the only Main entry; the five entries that follow fill Info and
            // Actions.
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.CloudConnect));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudStart));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudStop));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudReStart));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudTerminate));
            cloudEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudManagement));

            base.PopulatePluginContextMenus(cloudEnvContextMenuList, clientType, _menuFactory);
            return cloudEnvContextMenuList.PopulateChildrenMenus();
        }
        /// <summary>
        /// Uses the REST disconnect key and the CloudManagement key, which
        /// GetRestEnvironmentContextMenu and GetCloudEnvironmentContextMenu also use, plus
        /// Properties.
        /// </summary>
        public List<MenuDataItem> GetEnvironmentsDefaultContextMenu(ClientObjectType clientType)
        {
            MenuList defaultEnvContextMenuList = new MenuList();
            defaultEnvContextMenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.EnvironmentDisconnectRest));
            defaultEnvContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            defaultEnvContextMenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.CloudManagement));

            base.PopulatePluginContextMenus(defaultEnvContextMenuList, clientType, _menuFactory);
            return defaultEnvContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Library entries: open in browser, copy link, and remove, in the Execute, Share and Edit
        /// sections.
        /// </summary>
        public List<MenuDataItem> GetLibraryContextMenu(ClientObjectType clientType)
        {
            MenuList libraryContextMenuList = new MenuList();
            libraryContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.LibraryOpenInBrowser));
            libraryContextMenuList.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.FileCopyLink));
            libraryContextMenuList.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.LibraryRemoveFromLibrary));

            base.PopulatePluginContextMenus(libraryContextMenuList, clientType, _menuFactory);
            return libraryContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Menu for a local file. ShareSendToLibrary sits directly in its Share section, not under
        /// a Share submenu as in GetDefaultMenu.
        /// </summary>
        public List<MenuDataItem> GetLocalFileContextMenu(ClientObjectType clientType)
        {
            MenuList localContextMenuList = new MenuList();
            localContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileOpen));
            localContextMenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileOpenInPauseMode));
            localContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            localContextMenuList.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.ShareSendToLibrary));

            base.PopulatePluginContextMenus(localContextMenuList, clientType, _menuFactory);
            return localContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Holds only Properties before the plugin pass, so any further entries come from plugins
        /// for clientType.
        /// </summary>
        public List<MenuDataItem> GetProjectsContextMenu(ClientObjectType clientType)
        {
            MenuList projectsContextMenuList = new MenuList();

            projectsContextMenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));

            base.PopulatePluginContextMenus(projectsContextMenuList, clientType, _menuFactory);
            return projectsContextMenuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Get the Default Menus
        /// </summary>
        /// <param name="clientType"> Type of client object. It could be a report, document or dossier</param>
        public List<MenuDataItem> GetDefaultMenu(ClientObjectType clientType)
        {
            // This is the largest context menu: it fills seven sections and nests one Share
            // submenu before the plugin pass.
            MenuList menu = new MenuList();

            // primary item here is always first item in this section.
            menu.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileOpen));
            // These entries follow the primary FileOpen entry in Main, in the order of the calls.
            menu.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileOpenInPauseMode));
            menu.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewFolderFromObject));
            menu.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewDossierFromObject));
            menu.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileNewHyperCardFromDataset));          // only visible for datasets

            // CopyLink is the only built-in Create entry in this menu.
            menu.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileCopyLink));

            menu.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.DatasetEdit));                       // only visible for datasets
            menu.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.DatasetRefresh));                    // only visible for datasets
            menu.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.DatasetSchedule));                   // only visible for datasets
            menu.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.ScriptOpen));                        // only visible for scripts
            menu.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.ScriptDownload));                    // only visible for scripts

            // Properties and related content share the Info section.
            menu.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileProperties));
            menu.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileViewRelatedContent));

            // Certify and decertify both sit in Share, ahead of the Share submenu added below.
            menu.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.FileCertify));
            menu.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.FileDecertify));

            // The Share submenu is a factory item whose MenuList is filled with three Main entries
            // and then finished with ExtractChildren, the same order used for Logs in GetTopMenus.
            MenuDataItem shareMenu = _menuFactory.GetMenu(MenuItems.Share);
            shareMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ShareGetLink));
            shareMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ShareSendToLibrary));
            shareMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FileManageSecurityAccess));
            shareMenu.ExtractChildren();

            // The finished submenu is added to Share after the certify pair and before the browser
            // and file-download entries.
            menu.AddItemToSection(MenuSectionType.Share, shareMenu);
            menu.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.FileViewInBrowser));
            menu.AddItemToSection(MenuSectionType.Share, _menuFactory.GetMenu(MenuItems.FileDownloadEVRELORFile));

            // Copy and move go in Actions; copy, rename and delete go in Edit.
            menu.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileCopyTo));
            menu.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileMoveTo));
            menu.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.EditCopy));
            menu.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.FileRename));
            menu.AddItemToSection(MenuSectionType.Edit, _menuFactory.GetMenu(MenuItems.FileDelete));

            // Plugin items for clientType are added after all built-in entries.
            // PopulateChildrenMenus then turns every section into the returned list.
            base.PopulatePluginContextMenus(menu, clientType, _menuFactory);
            return menu.PopulateChildrenMenus();
        }
    }
}
