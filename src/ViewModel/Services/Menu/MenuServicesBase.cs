/*
 * Builds application menus by merging plugin-declared menu items into the native menu tree and
 * tidies separators whenever menus are refreshed. The protected Populate methods read plugin data
 * from the plugin manager, use the menu factory to create the plugin menu objects, and then place
 * them into the root menus, the window menus or a context menu by section and index. RefreshMenus
 * walks the tree depth first, refreshing each item against a view model and then hiding separators
 * that would look wrong at each level. Both lookup dictionaries are shared by all these calls, and
 * with no plugin manager every Populate method leaves its input unchanged.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Utils.Plugin;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu
{
    public class MenuServicesBase : IMenuServices
    {
        /// <summary>
        /// May be null; each Populate method checks it and then returns the given menus untouched,
        /// an empty dictionary, or adds nothing.
        /// </summary>
        private IPluginManager _pluginManager;

        /// <summary>
        /// Maps a plugin's main-menu type to the id of a native root menu; Other has no entry, so
        /// items of that type need the factory path in GetPluginTopMenusBase.
        /// </summary>
        private Dictionary<PluginMainMenuType, MenuItems> _rootMenus = new Dictionary<PluginMainMenuType, MenuItems>
        {
            { PluginMainMenuType.File, MenuItems.File },
            { PluginMainMenuType.Edit, MenuItems.Edit },
            { PluginMainMenuType.View, MenuItems.View },
            { PluginMainMenuType.Tools, MenuItems.Tools },
            { PluginMainMenuType.Window, MenuItems.Window },
            { PluginMainMenuType.Help, MenuItems.Help }
        };

        /// <summary>
        /// Sort rank of root menus, used to reorder the top bar; Developer can be ranked here
        /// although no plugin main-menu type maps to it.
        /// </summary>
        private Dictionary<MenuItems, int> _menuCategoryOrder = new Dictionary<MenuItems, int>
        {
            { MenuItems.File, 1 },
            { MenuItems.Edit, 2 },
            { MenuItems.View, 3 },
            { MenuItems.Tools, 4 },
            { MenuItems.Window, 5 },
            { MenuItems.Help, 6 },
            { MenuItems.Developer, 7 }
        };

        public MenuServicesBase(IPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
        }

        /// <summary>
        /// Depth first: each item is refreshed before its children, and cleanup runs on every level
        /// after all of that level's subtrees are done, so a parent sees final child visibilities.
        /// </summary>
        public List<MenuDataItem> RefreshMenus(IMenuItemViewModel viewModel, List<MenuDataItem> menus)
        {
            menus.ForEach(rootMenu =>
            {
                rootMenu.Refresh(viewModel);
                rootMenu.Children = RefreshMenus(viewModel, rootMenu.Children);
            });
            CleanUpMenus(menus);
            return menus;
        }

        /// <summary>
        /// Entries with a null value are skipped; only the children lists get separator cleanup,
        /// because they pass through RefreshMenus.
        /// </summary>
        public Dictionary<string, PluginMenuDataItem > RefreshPluginMenus(IMenuItemViewModel viewModel, Dictionary<string, PluginMenuDataItem> menus)
        {
            menus.ForEach(menu =>
             {
                 if (menu.Value != null)
                 {
                     menu.Value.Refresh(viewModel);
                     menu.Value.Children = RefreshMenus(viewModel, menu.Value.Children);
                 }
             });
            return menus;
        }

        protected List<MenuDataItem> PopulatePluginTopMenus(List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            if (_pluginManager != null)
            {
                return GetPluginTopMenusBase(_pluginManager.GetTopMenuDTOs(), menus, menuFactory);
            }
            return menus;
        }

        protected List<MenuDataItem> PopulatePluginTopMenuCategories(List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            if (_pluginManager != null)
            {
                return GetPluginTopMenuSectionsBase(_pluginManager.GetTopMenuDTOs(), _pluginManager.GetTopMenuCategoryDTOs(), menus, menuFactory);
            }
            return menus;
        }

        protected List<MenuDataItem> PopulatePluginWindowMenuCategories(string packageId, string windowInfoKey, List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            if (_pluginManager != null)
            {
                var pluginMenus = _pluginManager.GetWindowTopMenuDTOs(windowInfoKey).Where(m => m.PackageId == packageId);
                return GetPluginTopMenuSectionsBase(pluginMenus, _pluginManager.GetWindowMenuCategoryDTOs(windowInfoKey), menus, menuFactory);
            }
            return menus;
        }

        protected List<MenuDataItem> PopulatePluginWindowTopMenus(string packageId, string windowInfoKey, List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            if (_pluginManager != null)
            {
                var pluginMenus = _pluginManager.GetWindowTopMenuDTOs(windowInfoKey).Where(m => m.PackageId == packageId);
                return GetPluginTopMenusBase(pluginMenus, menus, menuFactory);
            }
            return menus;
        }

        /// <summary>
        /// Every item must be a PluginMainMenuItemDTO or the casts throw. Items of type Other are
        /// placed under the category the factory resolves from their package and category key, and
        /// the rest go under their mapped root menu.
        /// </summary>
        private List<MenuDataItem> GetPluginTopMenusBase(IEnumerable<IPluginMenuItem> pluginMenus, List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            var sectionLookUp = pluginMenus.ToLookup(m =>
            {
                MenuItems location = MenuItems.NotSet;
                if (((PluginMainMenuItemDTO)m).MainMenuType == PluginMainMenuType.Other)
                {
                    location = menuFactory.GetPluginMenuCategoryId(m.PackageId, ((PluginMainMenuItemDTO)m).MenuCategoryKey);
                }
                else { _rootMenus.TryGetValue(((PluginMainMenuItemDTO)m).MainMenuType, out location); }
                return location;
            }, m => m);

            // Items grouped under NotSet are dropped, and a key whose root menu is not in the list
            // is skipped silently.
            foreach (var key in sectionLookUp.Where(m => m.Key != MenuItems.NotSet).Select(m => m.Key).Distinct().ToList())
            {
                // Sorting by Location.Index gives AddItemToSection the items in ascending index
                // order within each target menu.
                var pluginsMain = sectionLookUp.Where(m => m.Key == key).SelectMany(m => m).OrderBy(item => item.Location.Index).ToList();
                var mainMenu = menus.Find(m => m.Id == key);
                if (mainMenu != null) AddSectionMenusInLocation(pluginsMain, mainMenu.MenuList, menuFactory);
            }
            return menus;
        }

        /// <summary>
        /// Adds any missing native root menus that plugins target, sorts the bar, then inserts
        /// plugin-defined categories after their anchor root. The returned list is a new instance
        /// after the sort, so callers must use the return value.
        /// </summary>
        private List<MenuDataItem> GetPluginTopMenuSectionsBase(IEnumerable<IPluginMenuItem> pluginMenus, IEnumerable<PluginMenuCategoryDTO> pluginMenuCategories, List<MenuDataItem> menus, IMenuFactoryBase menuFactory)
        {
            var sectionLookUp = pluginMenus.ToLookup(m =>
            {
                MenuItems location = MenuItems.NotSet;
                // Unlike GetPluginTopMenusBase, Other is not resolved through the factory here; it
                // only has to produce a key in the lookup.
                _rootMenus.TryGetValue(((PluginMainMenuItemDTO)m).MainMenuType, out location);
                return location;
            }, m => m);

            foreach (var key in sectionLookUp.Where(m => m.Key != MenuItems.NotSet).Select(m => m.Key).Distinct().ToList())
            {
                try
                {
                    // A root is created only if no menu with that id exists yet and the id has a
                    // rank, so the sort below can always find a rank for it.
                    if (menus.Find(m => m.Id == key) == null && _menuCategoryOrder.ContainsKey(key))
                    {
                        menus.Add(menuFactory.GetMenu(key));
                    }
                }
                catch (ArgumentException)
                {
                    _logger.Error(string.Format("Error occured while adding native menu category {0} into list", key));
                }
            }

            // Every menu already in the list must have an entry in _menuCategoryOrder, or the
            // indexer throws KeyNotFoundException. Plugin categories are inserted after this sort,
            // so they need no rank.
            menus = menus.OrderBy((MenuDataItem x) => { return _menuCategoryOrder[x.Id]; }).ToList();

            foreach (var menuCategory in pluginMenuCategories)
            {
                try
                {
                    var menuItem = menuFactory.GetPluginMenuCategoryId(menuCategory.PackageId, menuCategory.Item);
                    var item = menuFactory.GetMenu(menuItem);
                    MenuItems section = MenuItems.NotSet;
                    _rootMenus.TryGetValue(menuCategory.InsertAfterCategory, out section);

                    // Inserts right after the first menu matching the anchor; with no match the
                    // category is not added. Example: [File, Edit, View] with X after Edit gives
                    // [File, Edit, X, View]. A later Y also after Edit gives [File, Edit, Y, X,
                    // View].
                    for (int i = 0; i < menus.Count(); i++)
                    {
                        if (section == menus[i].Id)
                        {
                            menus.Insert(i + 1, item);
                            break;
                        }
                    }
                }
                catch (ArgumentException)
                {
                    _logger.Error("There is an error when adding Menu Category " + menuCategory.Item);
                }
            }

            return menus;
        }

        protected void PopulatePluginContextMenus(MenuList contextMenu, ClientObjectType clientType, IMenuFactoryBase menuFactory)
        {
            if (_pluginManager != null)
            {
                var objectType = PluginTypesHelper.GetPluginObjectType(clientType);
                // A context item with null ObjectTypes applies to every object type. Otherwise its
                // list must contain the type mapped from the client type.
                var contextMenus = _pluginManager.GetContextMenuDTOs()?.Where(m => ((PluginContextMenuItemDTO)m).ObjectTypes == null || ((PluginContextMenuItemDTO)m).ObjectTypes.Contains(objectType)).OrderBy(m => m.Location.Index).ToList();
                AddSectionMenusInLocation(contextMenus, contextMenu, menuFactory);
            }
        }

        /// <summary>
        /// Walks every MenuSectionType value in enum order and hands each item to the menu list
        /// with its own Location.Index, so placement within a section is left to AddItemToSection.
        /// </summary>
        private void AddSectionMenusInLocation(List<IPluginMenuItem> sectionMenus, MenuList menuList, IMenuFactoryBase menuFactory)
        {
            if (menuList != null && !sectionMenus.IsEmpty())
            {
                foreach (MenuSectionType section in Enum.GetValues(typeof(MenuSectionType)))
                {
                    var addedMenus = ExtractMenusBySection(sectionMenus, section, menuFactory);
                    if (!addedMenus.IsEmpty())
                    {
                        foreach (var menu in addedMenus)
                        {
                            var index = menu.Key.Location.Index;
                            menuList.AddItemToSection(section, menu.Value, index);
                        }
                    }
                }
            }
        }

        private Dictionary<IPluginMenuItem, PluginMenuDataItem> ExtractMenusBySection(List<IPluginMenuItem> sectionMenus, MenuSectionType section, IMenuFactoryBase menuFactory)
        {
            // Null items fall out because m?.Location.Section is null for them. ToDictionary
            // throws ArgumentException if the same item instance appears twice.
            return sectionMenus.Where(m => m?.Location.Section == section).ToDictionary(m => m, m => FindMenu(m.PackageId, m.Item, menuFactory.GetPluginMenu));
        }

        /// <summary>
        /// Keys are "package/menu", e.g. package pkg with menu key m gives "pkg/m". When several
        /// smart folders share a key, the first one's menu is kept.
        /// </summary>
        protected Dictionary<string, PluginMenuDataItem> PopulatePluginSmartFolderMenus(IMenuFactoryBase menuFactory)
        {
            Dictionary<string, PluginMenuDataItem> menusDic = new Dictionary<string, PluginMenuDataItem>();
            if (_pluginManager != null)
            {
                // Only smart folders that declare a button menu are considered.
                var smartFolderWithMenu = _pluginManager.GetSmartFolderDTOs().Where(x => x.ButtonMenu != null);

                foreach (var sFolder in smartFolderWithMenu)
                {
                    string menuKey = sFolder.ButtonMenu;
                    var menu = menuFactory.GetPluginMenu(sFolder.PackageId, menuKey);
                    string dictKey = string.Format("{0}/{1}", sFolder.PackageId, menuKey);

                    if (!menusDic.ContainsKey(dictKey))
                    {
                        menusDic.Add(dictKey, menu);
                    }
                }
            }
            return menusDic;
        }

        /// <summary>
        /// Resolves one level of children from the parent's PluginChildrenItems keys, all looked up
        /// in the same package. Keys the factory cannot resolve return null and are dropped by
        /// OfType, so the child list can be shorter than the key list.
        /// </summary>
        private PluginMenuDataItem FindMenu(string pluginKey, string menuKey, Func<string, string, PluginMenuDataItem> getPluginMenu)
        {
            var mainMenu = getPluginMenu.Invoke(pluginKey, menuKey);
            if (mainMenu != null)
            {
                mainMenu.Children = mainMenu.PluginChildrenItems?.Select(k => getPluginMenu.Invoke(pluginKey, k)).OfType<PluginMenuDataItem>().Cast<MenuDataItem>().ToList();
            }
            else _logger.Info(string.Format("The menu with key {0} could not be found on the menu items collection for the registered add-in, check its JSON configuration", menuKey));
            return mainMenu;
        }

        /// <summary>
        /// The order of these steps matters. Duplicate separators are collapsed first, so the
        /// empty-section pass sees at most one separator per gap. Edge trimming runs last, on what
        /// is still visible after that.
        /// </summary>
        private void CleanUpMenus(List<MenuDataItem> menus)
        {
            if (!menus.IsEmpty())
            {
                //Group Consecutive Separator 
                CheckIfConsecutiveSeparators(menus);
                //Hide Separators of group without Visible Menus 
                CheckIfEmptySections(menus);
                //Check if top menu for the menu starts with Separator  
                CheckIfFirstIsSeparator(menus);
                //Check if top menu for the menu ends with Separator  
                CheckIfLastIsSeparator(menus);
            }
        }

        /// <summary>
        /// Repeats until the first visible item is not a separator or nothing is visible. Example:
        /// [sep, sep, Open] collapses both separators.
        /// </summary>
        private void CheckIfFirstIsSeparator(List<MenuDataItem> menus)
        {
            MenuDataItem firstVisibleMenu = menus.Where(m => m.Visibility == Visibility.Visible).FirstOrDefault();
            while (firstVisibleMenu?.IsSeparator == true)
            {
                firstVisibleMenu.Visibility = Visibility.Collapsed;
                firstVisibleMenu = menus.Where(m => m.Visibility == Visibility.Visible).FirstOrDefault();
            }
        }

        private void CheckIfLastIsSeparator(List<MenuDataItem> menus)
        {
            MenuDataItem lastVisibleMenu = menus.Where(m => m.Visibility == Visibility.Visible).LastOrDefault();
            while (lastVisibleMenu?.IsSeparator == true)
            {
                lastVisibleMenu.Visibility = Visibility.Collapsed;
                lastVisibleMenu = menus.Where(m => m.Visibility == Visibility.Visible).LastOrDefault();
            }
        }

        /// <summary>
        /// Counts visible non-separator items since the previous separator or the start, and sets
        /// each separator from that count. This can make a separator visible again. Example: [sep,
        /// A, sep, sep, B] gives collapsed, visible, collapsed. Null entries are ignored.
        /// </summary>
        private void CheckIfEmptySections(List<MenuDataItem> menus)
        {
            var menusEnumerator = menus.GetEnumerator();
            int currentSectionCount = 0;
            while (menusEnumerator.MoveNext())
            {
                var current = menusEnumerator.Current;
                if (current != null)
                {
                    if (current.IsSeparator)
                    {
                        // Collapsed when nothing visible came before it since the last separator.
                        // Otherwise it is shown, and the count restarts for the next section.
                        current.Visibility = currentSectionCount == 0 ? Visibility.Collapsed : Visibility.Visible;
                        currentSectionCount = 0;
                    }
                    else if (current.IsVisible)
                    {
                        currentSectionCount++;
                    }
                }
            }
        }

        private List<MenuDataItem> CheckIfConsecutiveSeparators(List<MenuDataItem> menus)
        {
            // Keeps only groups of more than one item from GroupWhile, where each adjacent pair
            // are both visible separators.
            var repetitions = menus.GroupWhile((x, y) => x.IsVisible && y.IsVisible && x.IsSeparator && y.IsSeparator).Where(m => m.Count() > 1).ToList();
            if (repetitions.IsEmpty()) return menus;
            foreach (var group in repetitions)
            {
                var first = group.FirstOrDefault();
                foreach (var menu in group)
                {
                    // The first separator of each run stays as it is; the rest are collapsed.
                    if (first != menu) menu.Visibility = Visibility.Collapsed;
                }
            }
            return menus;
        }

        /// <summary>
        /// A single logger shared by all instances, named by this class's full type name.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(MenuServicesBase).FullName);
    }
}
