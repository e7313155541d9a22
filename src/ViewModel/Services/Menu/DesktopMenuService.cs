/*
 * Builds the desktop application's menus as MenuDataItem trees: the menu bar, one context menu per
 * kind of clicked item, and the smart-folder menus. All built-in entries come from one desktop
 * menu factory created in the constructor. Each builder files entries into named sections of a
 * MenuList, then calls the base class's plugin hooks so plugin entries join the same list. It
 * finishes with ExtractChildren for the menu bar, or PopulateChildrenMenus for context menus, and
 * returns the result. The service keeps no state between calls other than the factory.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.Services.Menu.MenuFactories;

namespace Workstation.ViewModel.Services.Menu
{
    /// <summary>
    /// Inherits the plugin menu hooks from MenuServicesBase, which is given the plugin manager. The
    /// factory built below receives that same manager.
    /// </summary>
    public class DesktopMenuService : MenuServicesBase
    {
        /// <summary>
        /// The only source of built-in menu entries. It is set once in the constructor and used by
        /// every builder, and it is also passed into each plugin hook.
        /// </summary>
        private IDesktopMenuFactory _menuFactory;

        /// <summary>
        /// Only viewModel is checked here. The other services go straight into the
        /// DesktopMenuFactory, which takes the view model as its last argument.
        /// </summary>
        public DesktopMenuService(IDesktopMenuItemViewModel viewModel, ILocalizedConstantsService localizedConstantsService, IWindowService windowService, IArrangeByService arrangeByService, ISortByService sortByService, IMessenger messenger, IPluginManager pluginManager)
            : base(pluginManager)
        {
            Workstation.Utils.Extensions.ObjectCheckerExtensions.EnsureObjectNotNull(viewModel, "viewModel");

            // Every entry this service returns is obtained from this factory, either directly or
            // through the plugin hooks that receive it.
            this._menuFactory = new DesktopMenuFactory(localizedConstantsService, windowService, arrangeByService, sortByService, messenger, pluginManager, viewModel);
        }

        /// <summary>
        /// Builds the menu bar from seven top menus in list order: File, Edit, View, Tools, Window,
        /// Help and Developer. Each is a factory menu whose MenuList is filled section by section.
        /// Logs is not a top menu; it is built as a submenu and placed in Developer's Other
        /// section.
        /// </summary>
        public List<MenuDataItem> GetTopMenus()
        {
            // File
            var fileMenuDataItem = this._menuFactory.GetMenu(MenuItems.File);

            // Main
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileNewDossierFromObject));
            // Each entry is a separate GetMenu call. The same MenuItems values are requested again
            // by several context menus below, and this service keeps no reference to the objects
            // between builders.
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileNewFolderFromObject));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileNewEnvironment));
            // Create
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewFolder));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewDossier));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewApplicationWindow));
            // Execute
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.FileOpenLocalDossier));
            // Info
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));
            // Actions
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.FileCopyTo));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.FileMoveTo));
            // Edit
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.FileRename));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.FileDelete));
            // Other
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Other, this._menuFactory.GetMenu(MenuItems.FileCloseWindow));
            fileMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Other, this._menuFactory.GetMenu(MenuItems.FileQuitApplication));

            // Edit
            var editMenuDataItem = this._menuFactory.GetMenu(MenuItems.Edit);

            // Edit
            editMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditCopy));
            editMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditPaste));
            editMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditSelectAll));

            // View
            var viewMenuDataItem = this._menuFactory.GetMenu(MenuItems.View);

            // Main
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.ViewSmartMode));
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.ViewFolderMode));
            // Info
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.ViewAsIcons));
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.ViewAsList));
            // Actions
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.ViewArrangeBy));
            viewMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.ViewSortBy));

            // Tools
            var toolsMenuDataItem = this._menuFactory.GetMenu(MenuItems.Tools);

            // Main
            toolsMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.ToolsDownloadR));
            // Other
            toolsMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Other, this._menuFactory.GetMenu(MenuItems.ToolsVizBuilder));

            // Window
            var windowMenuDataItem = this._menuFactory.GetMenu(MenuItems.Window);

            // Main
            windowMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.WindowBringAllToFront));

            // Help
            var helpDataItem = this._menuFactory.GetMenu(MenuItems.Help);

            // Main
            helpDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.HelpOnline));
            helpDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.HelpDossier));
            helpDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.HelpPrivacyPolicy));
            helpDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.HelpAbout));

            // Developer
            var developerDataItem = this._menuFactory.GetMenu(MenuItems.Developer);

            // Main
            developerDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.AvailablePluginPackages));
            developerDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.SupportedLanguages));

            // Logs
            var logsMenuDataItem = this._menuFactory.GetMenu(MenuItems.Logs);

            // Main
            logsMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.WorkstationLog));
            logsMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.CefLog));
            // ExtractChildren runs on Logs here, before it is nested. The loop at the end only
            // visits the items in topMenus, and Logs is not one of them.
            logsMenuDataItem.ExtractChildren();

            // Developer
            developerDataItem.MenuList.AddItemToSection(MenuSectionType.Other, logsMenuDataItem);

            // Top menus
            var topMenus = new List<MenuDataItem>
            {
                fileMenuDataItem,
                editMenuDataItem,
                viewMenuDataItem,
                toolsMenuDataItem,
                windowMenuDataItem,
                helpDataItem,
                developerDataItem
            };

            // Populate Plugin Top Menu Categories
            topMenus = this.PopulatePluginTopMenuCategories(topMenus, this._menuFactory);

            // Populate Plugin Top Menu Items
            topMenus = this.PopulatePluginTopMenus(topMenus, this._menuFactory);
            // This loop runs after both plugin passes, so ExtractChildren sees whatever those
            // passes added. topMenus is reassigned from each pass's return value, so the loop
            // walks the list returned by the second pass, which need not be the seven-item list
            // built above.
            foreach (var td in topMenus)
            {
                td.ExtractChildren();
            }
            return topMenus;
        }

        /// <summary>
        /// Passes straight through to the factory. Callers get a single entry by its MenuItems
        /// value, with no section layout and no plugin entries.
        /// </summary>
        public MenuDataItem GetMenu(MenuItems menu)
        {
            return this._menuFactory.GetMenu(menu);
        }

        #region Panel Context Menus

        /// <summary>
        /// Context menu with create, arrange/sort and paste/select-all entries. No object type is
        /// passed in, so plugin entries are requested for ClientObjectType.Default.
        /// </summary>
        public List<MenuDataItem> GetPanelContextMenu()
        {
            var menuList = new MenuList();
            // Uses the RMC variant of the new-dossier entry, not the FileNewDossier value used in
            // the File menu.
            menuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewDossierRMC));
            menuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewFolder));
            
            menuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.ViewArrangeBy));
            menuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.ViewSortBy));
            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditPaste));
            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditSelectAll));

            // Plugins are added before PopulateChildrenMenus so their entries are part of the
            // returned list. Every context-menu builder below keeps this same order.
            this.PopulatePluginContextMenus(menuList, ClientObjectType.Default, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// objType may be null. The connect and disconnect entries are always added, but plugin
        /// entries are added only when a type is given.
        /// </summary>
        public List<MenuDataItem> GetTreeViewContextMenu(ClientObjectType? objType)
        {
            var menuList = new MenuList();

            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileConnectEnvironment));
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileDisconnectEnvironment));

            if (objType != null)
            {
                // The null test above guarantees the cast has a value to unwrap. With a null
                // objType, only the two built-in entries reach PopulateChildrenMenus.
                this.PopulatePluginContextMenus(menuList, (ClientObjectType)objType, this._menuFactory);
            }

            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// The fullest environment menu. It has connect and disconnect, edit and
        /// update-project-list, properties, and delete alone in the Edit section, followed by
        /// plugin entries for clientType.
        /// </summary>
        public List<MenuDataItem> GetRestEnvironmentContextMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();

            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.EnvironmentConnectRest));
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.EnvironmentDisconnectRest));

            menuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.EnvironmentEdit));
            menuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.EnvironmentUpdateProjectList));

            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));

            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EnvironmentDelete));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Unlike the REST environment menu, this one offers only disconnect, with no connect
        /// entry, plus properties and cloud management.
        /// </summary>
        public List<MenuDataItem> GetEnvironmentsDefaultContextMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();

            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.EnvironmentDisconnectRest));

            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));

            menuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.CloudManagement));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Library items get open-in-browser, copy-link and remove-from-library, each in its own
        /// section.
        /// </summary>
        public List<MenuDataItem> GetLibraryContextMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();

            menuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.LibraryOpenInBrowser));

            // FileCopyLink goes in Share here but in Create in GetDefaultMenu. The section is
            // chosen by each builder, not by the factory.
            menuList.AddItemToSection(MenuSectionType.Share, this._menuFactory.GetMenu(MenuItems.FileCopyLink));

            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.LibraryRemoveFromLibrary));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Local files get open, open in pause mode and properties, followed by plugin entries for
        /// clientType.
        /// </summary>
        public List<MenuDataItem> GetLocalFileContextMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();

            menuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.FileOpen));
            menuList.AddItemToSection(MenuSectionType.Execute, this._menuFactory.GetMenu(MenuItems.FileOpenInPauseMode));
            // Info
            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Properties is the only built-in entry. Anything else on this menu comes from the plugin
        /// hook for clientType.
        /// </summary>
        public List<MenuDataItem> GetProjectsContextMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();
            // Info
            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// Offers new dossier and new folder built from the selected object, plus properties.
        /// </summary>
        public List<MenuDataItem> GetSpecialObjectsMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();

            //Main
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileNewDossierFromObject));
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileNewFolderFromObject));
            // Info
            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));

            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();
        }

        /// <summary>
        /// The largest context menu. It has open, create, info, share, actions and edit sections,
        /// including a nested Share submenu whose entries depend on the current selection through
        /// visibility predicates.
        /// </summary>
        public List<MenuDataItem> GetDefaultMenu(ClientObjectType clientType)
        {
            var menuList = new MenuList();
            //Main
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileOpen));
            menuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileOpenInPauseMode));
            //Create
            menuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileCopyLink));
            menuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewFolderFromObject));
            menuList.AddItemToSection(MenuSectionType.Create, this._menuFactory.GetMenu(MenuItems.FileNewDossierFromObject));
            // info
            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileProperties));
            // Info
            menuList.AddItemToSection(MenuSectionType.Info, this._menuFactory.GetMenu(MenuItems.FileViewRelatedContent));
            // Share
            menuList.AddItemToSection(MenuSectionType.Share, this._menuFactory.GetMenu(MenuItems.FileCertify));
            menuList.AddItemToSection(MenuSectionType.Share, this._menuFactory.GetMenu(MenuItems.FileDecertify));

            var menuItem = this._menuFactory.GetMenu(MenuItems.ShareGetLink);
            // Get-link is visible when nothing is selected or when the selection is a dossier. The
            // null test comes first, so WorkstationObjectType is never read on a null selection.
            // Example: a null selection gives true, and a selected ReportServicesDocument gives
            // false.
            menuItem.VisibilityPredicate = ((IMenuItemViewModel mi) => (mi.SelectedObject == null ||
                                                                        mi.SelectedObject.WorkstationObjectType == ClientObjectType.Dossier));

            // The Share submenu holds the get-link and manage-security-access entries in its own
            // Main section before it is nested into this menu's Share section.
            var shareMenuItem = this._menuFactory.GetMenu(MenuItems.Share);
            shareMenuItem.MenuList.AddItemToSection(MenuSectionType.Main, menuItem);
            shareMenuItem.MenuList.AddItemToSection(MenuSectionType.Main, this._menuFactory.GetMenu(MenuItems.FileManageSecurityAccess));
            // This predicate holds only when something is selected, that object is neither an
            // IWorkstationProject nor an IWorkstationEnvironment, and its type is Dossier or
            // ReportServicesDocument. Example: a selected Dossier that is not a project or
            // environment gives true. No selection gives false, and the type checks are never
            // reached.
            this._menuFactory.GetMenu(MenuItems.Share).VisibilityPredicate = (mi => (mi.SelectedObject != null &&
                                                                                    (mi.SelectedObject is IWorkstationProject || mi.SelectedObject is IWorkstationEnvironment) ==
                                                                                     false &&
                                                                                     (mi.SelectedObject.WorkstationObjectType == ClientObjectType.Dossier ||
                                                                                      mi.SelectedObject.WorkstationObjectType == ClientObjectType.ReportServicesDocument)));

            // The submenu is finished with ExtractChildren before it is nested, the same way Logs
            // is handled in GetTopMenus.
            shareMenuItem.ExtractChildren();
            menuList.AddItemToSection(MenuSectionType.Share, shareMenuItem);

            // These entries follow the Share submenu in the Share section, after it has already
            // been finished.
            menuList.AddItemToSection(MenuSectionType.Share, this._menuFactory.GetMenu(MenuItems.FileViewInBrowser));
            menuList.AddItemToSection(MenuSectionType.Share, this._menuFactory.GetMenu(MenuItems.FileDownloadEVRELORFile));
            //Actions
            menuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.FileCopyTo));
            menuList.AddItemToSection(MenuSectionType.Actions, this._menuFactory.GetMenu(MenuItems.FileMoveTo));

            // Edit
            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.EditCopy));
            // Edit
            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.FileRename));
            menuList.AddItemToSection(MenuSectionType.Edit, this._menuFactory.GetMenu(MenuItems.FileDelete));

            // Plugin entries for clientType are added last, after every built-in section,
            // including the nested Share submenu, is filled.
            this.PopulatePluginContextMenus(menuList, clientType, this._menuFactory);
            return menuList.PopulateChildrenMenus();

        }
        #endregion // Context Menu

        #region Smart Folder Menus
        /// <summary>
        /// Returns the base class's smart-folder menus keyed by string, built with this service's
        /// factory. No built-in entries are added here.
        /// </summary>
        public Dictionary<string, PluginMenuDataItem> GetSmartFolderMenus()
        {
            return this.PopulatePluginSmartFolderMenus(this._menuFactory);
        }
        #endregion
    }
}
