/*
 * Builds menu items on demand: each MenuItems id maps to a factory delegate, and GetMenu runs that
 * delegate every time it is asked for the item. Plugin menus and plugin top-level categories get
 * ids above the highest declared MenuItems value; NextMenuItem hands these out and records them by
 * package and key so GetPluginMenu and GetPluginMenuCategoryId can find them again. Subclasses
 * register their own factories in _menuItems and _pluginActionMenuItems. The action map must be
 * filled before CreatePluginMenus runs, because that method only checks it at creation time. The
 * plugin and language settings menus rebuild their children, and their commands reopen the
 * application window after changing state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.i18N;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
    public abstract class MenuFactoryBase : IMenuFactoryBase
    {
        #region Constructor

        public MenuFactoryBase(
            ILocalizedConstantsService localizedConstantsService, 
            IWindowService windowService,
            IMessenger messenger,
            IPluginManager pluginManager)
        {
            _localizedConstantsService = localizedConstantsService;
            _windowService = windowService;
            _messenger = messenger;
            _pluginManager = pluginManager;
            // The logger is named after the runtime type, so each subclass logs under its own
            // name.
            _logger = LogManager.GetLogger(GetType().FullName);
            // Only the separator is registered here; every other standard id must be added by a
            // subclass before GetMenu can return it.
            _menuItems = new Dictionary<MenuItems, Func<MenuDataItem>>()
            {
                [MenuItems.Separator] = () => GetSeparator()
            };
            _pluginActionMenuItems = new Dictionary<PluginActions, Func<string, MenuItems, PluginMenuItemDTO, PluginMenuDataItem>>();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Includes plugin ids once CreatePluginMenus or CreatePluginMenuCategories has run.
        /// </summary>
        public int Count
        {
            get
            {
                return _menuItems.Count;
            }
        }

        #endregion
        #region Public Members

        public MenuDataItem GetMenu(MenuItems menu)
        {
            if (!_menuItems.ContainsKey(menu))
            {
                throw new ArgumentException("menu");
            }
            return _menuItems[menu]();
        }

        /// <summary>
        /// Returns null for blank keys or unknown keys. Category ids are also stored in
        /// _pluginKeys, but they build plain MenuDataItem objects, so the as cast makes them come
        /// back as null. A predefined action that has no handler has its id recorded but no
        /// factory, so GetMenu throws ArgumentException for it.
        /// </summary>
        public PluginMenuDataItem GetPluginMenu(string pluginKey, string menuKey)
        {
            if (!pluginKey.IsNullOrWhiteSpace() && !menuKey.IsNullOrWhiteSpace())
            {
                if (_pluginKeys == null || !_pluginKeys.ContainsKey(pluginKey) || !_pluginKeys[pluginKey].ContainsKey(menuKey))
                {
                    return null;
                }
               return GetMenu(_pluginKeys[pluginKey][menuKey]) as PluginMenuDataItem;
            }
            return null;
        }

        /// <summary>
        /// Only category ids are looked up here; blank or unknown keys give MenuItems.NotSet rather
        /// than an exception.
        /// </summary>
        public MenuItems GetPluginMenuCategoryId(string pluginKey, string menuKey)
        {
            if (!pluginKey.IsNullOrWhiteSpace() && !menuKey.IsNullOrWhiteSpace())
            {
                if (_pluginMenuCategoryKeys == null || !_pluginMenuCategoryKeys.ContainsKey(pluginKey) || !_pluginMenuCategoryKeys[pluginKey].ContainsKey(menuKey))
                {
                    return MenuItems.NotSet;
                }
                return _pluginMenuCategoryKeys[pluginKey][menuKey];
            }
            return MenuItems.NotSet;
        }

        #endregion
        #region Protected Members

        /// <summary>
        /// Keeps the non-window children in their order and drops the old WindowExistingWindow
        /// entries. It then appends one entry per open window and assigns the new list back to
        /// Children. windowId must be non-null because Equals is called on it.
        /// </summary>
        protected void PopulateOpenWindowsList(MenuDataItem parent, RelayCommand<MenuDataItem> command, string windowId)
        {
            var pairs = _windowService.GetWindowIdAndTitleList();
            var currentItems = parent.Children.Where(m => m.Id == MenuItems.WindowExistingWindow);
            var newItems = parent.Children.Except(currentItems).ToList();
            foreach (var pair in pairs)
            {
                // The last argument is true only for the entry whose key equals windowId.
                var item = new MenuDataItem(MenuItems.WindowExistingWindow, pair.Value, command, Visibility.Visible, pair.Key, true, true, windowId.Equals(pair.Key));
                newItems.Add(item);
            }
            parent.Children = newItems;
        }

        /// <summary>
        /// Ids continue from the highest declared enum value; for example, if that value is 500,
        /// the first call returns 501 and the next returns 502. An id is used up even when the key
        /// is a duplicate. In that case the map keeps the first id, and the returned id is
        /// reachable only through _menuItems.
        /// </summary>
        protected MenuItems NextMenuItem(string pluginKey, string menuKey)
        {
            // The lock makes the increment, the read and the dictionary update happen as one step,
            // so two callers cannot record the same id.
            lock(_pluginKeys)
            {
                Interlocked.Increment(ref _maxMenuItemValue);
                var menuItem = (MenuItems)_maxMenuItemValue;
                if (!_pluginKeys.ContainsKey(pluginKey))
                {
                    _pluginKeys[pluginKey] = new Dictionary<string, MenuItems>();
                }
                if (!_pluginKeys[pluginKey].ContainsKey(menuKey))
                {
                    _pluginKeys[pluginKey].Add(menuKey, menuItem);
                }
                else
                {
                    var packageName = _pluginManager.GetPackageName(pluginKey);
                    _logger.Error($"Multiple menu items share the same key ({menuKey}) in plugin package ({packageName}).");
                }
                return menuItem;
            }
        }
        #region Plugin Menu Items

        /// <summary>
        /// windowId is captured into every factory, so items built later still carry the window
        /// this call was made for.
        /// </summary>
        protected void CreatePluginMenus(string windowId = "")
        {
            if (_pluginManager != null)
            {
                foreach (var menu in _pluginManager.GetMenuData())
                {
                    var menuId = NextMenuItem(menu.PackageId, menu.Key);
                    if (menu.IsPredefinedAction)
                    {
                        // A predefined action with no registered handler gets an id but no
                        // factory.
                        if (_pluginActionMenuItems.ContainsKey(menu.Action))
                        {
                            // Each factory captures its own menu and menuId, since foreach and the
                            // local declare fresh variables per iteration.
                            _menuItems[menuId] = () => _pluginActionMenuItems[menu.Action]( windowId,  menuId,  menu);
                        }
                    }
                    else
                    {
                        // The localization key is PackageId followed by Key. It falls back to the
                        // plugin's own display name, then to the raw key. The DTO is changed in
                        // place.
                        menu.DisplayName = _localizedConstantsService.GetLocalizedDescription($"{menu.PackageId}{menu.Key}") ?? menu.DisplayName ?? menu.Key;
                        if (menu.Selector != null)
                        {
                            menu.Selector.DescriptionKey = _localizedConstantsService.GetLocalizedDescription($"{menu.PackageId}{menu.Selector.DescriptionKey}") ?? menu.Selector.DescriptionKey;
                            menu.Selector.TooltipKey = _localizedConstantsService.GetLocalizedDescription($"{menu.PackageId}{menu.Selector.TooltipKey}") ?? menu.Selector.TooltipKey;
                        }
                        // Window info is resolved once here and shared by every item this factory
                        // builds.
                        var windowInfo = _pluginManager.GetWindowInfoDTO(menu.PackageId, menu.WindowKey);
                        _menuItems[menuId] = () => new PluginMenuDataItem(menu.PackageId, windowId, menuId, menu, _messenger, windowInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Category keys within one package must be unique: the Add below throws ArgumentException
        /// on a repeat. vm defaults to null but is dereferenced when a category item is built, so
        /// it must be supplied before those ids are requested.
        /// </summary>
        protected void CreatePluginMenuCategories(IMenuItemViewModel vm = null, string windowId = null)
        {
            if (_pluginManager != null)
            {
                var menuCategories = _pluginManager.GetTopMenuCategoryItems();
                foreach (var menuCategory in menuCategories)
                {
                    var menuId = NextMenuItem(menuCategory.PackageId, menuCategory.Key);
                    menuCategory.DisplayName = _localizedConstantsService.GetLocalizedDescription($"{menuCategory.PackageId}{menuCategory.Key}") ?? menuCategory.DisplayName ?? menuCategory.Key;
                    // vm.OpenTopSubmenuCommand is read each time the factory runs, not when it is
                    // registered.
                    _menuItems[menuId] = () => new MenuDataItem(menuId, menuCategory.DisplayName, vm.OpenTopSubmenuCommand, Visibility.Visible, "");
                    if (!_pluginMenuCategoryKeys.ContainsKey(menuCategory.PackageId))
                    {
                        _pluginMenuCategoryKeys[menuCategory.PackageId] = new Dictionary<string, MenuItems>();
                    }
                    _pluginMenuCategoryKeys[menuCategory.PackageId].Add(menuCategory.Key, menuId);
                }
            }
        }

        #endregion
        #region Settings Panel Menus

        /// <summary>
        /// Requires a factory for MenuItems.PluginPackageInfo; otherwise GetMenu throws. The SubKey
        /// on each item holds the package key that its command passes to EnablePlugin along with
        /// the checked state.
        /// </summary>
        protected void CreateAvailablePluginMenuList(MenuDataItem availablePluginsMenu, string windowId)
        {
            if (_pluginManager?.AvailablePackages != null)
            {
                availablePluginsMenu.Children.Clear();
                foreach(var package in _pluginManager.AvailablePackages)
                {
                    var menu = GetMenu(MenuItems.PluginPackageInfo);
                    menu.Text = package.Value.Name;
                    menu.SubKey = package.Key;
                    menu.WindowId = windowId;
                    menu.Command = new RelayCommand<MenuDataItem>((m) => {
                        _pluginManager.EnablePlugin(m.SubKey, m.IsChecked);
                        ReOpenApplicationWindow();
                    }, false);
                    availablePluginsMenu.Add(menu);
                }
            }
        }

        /// <summary>
        /// Requires a factory for MenuItems.LanguageInfo. Each item keeps its CultureInfo in Tag,
        /// and the command casts Tag back to CultureInfo.
        /// </summary>
        protected void CreateAvailableLanguagesMenuList(MenuDataItem languagesMenu, string windowId)
        {
            languagesMenu.Children.Clear();
            var menus = new List<MenuDataItem>();
            foreach (var locale in LocalizationUtilities.GetTranslationLocales())
            {
                var menu = GetMenu(MenuItems.LanguageInfo);
                menu.Text = $"{locale.DisplayName} ({locale.NativeName})";
                menu.SubKey = locale.LCID.ToString();
                menu.Tag = locale;
                menu.WindowId = windowId;
                menu.Command = new RelayCommand<MenuDataItem>((m) => {
                    var tag = (CultureInfo)m.Tag;
                    // The UI locale and the settings locale are both set to the chosen culture
                    // before the window is rebuilt.
                    _localizedConstantsService.GlobalizationService.CurrentUILocale = tag;
                    _localizedConstantsService.GlobalizationService.CurrentSettingsLocale = tag;
                    ReOpenApplicationWindow();
                }, false);
                menus.Add(menu);
            }
            // Items are sorted by their display text, not by the order the locales are returned
            // in.
            languagesMenu.Children.AddRange(menus.OrderBy(m => m.Text));
        }
       
        /// <summary>
        /// Resources are reloaded first so the new window picks up the current language and
        /// plugins. The window ids are read before the new main window is requested, so only the
        /// windows that already existed receive the close message.
        /// </summary>
        private void ReOpenApplicationWindow()
        {
            if (Application.Current?.Resources != null)
            {
                LocalizationUtilities.LoadLocalizedResources(Application.Current?.Resources, _pluginManager);
            }
            var windowIds = _windowService.GetWindowIdList();
            _messenger.Send(new CreateMainWindowMessage(null));
            foreach (var windowId in windowIds)
            {
                // The window id is the messenger token, so only the recipient registered under
                // that id gets the close action.
                _messenger.Send(new GalaSoft.MvvmLight.Messaging.GenericMessage<WindowActions>(WindowActions.Close), windowId);
            }
        }

        /// <summary>
        /// The current UI locale is turned into a culture through GetLocaleLanguageChar, and that
        /// culture's LCID is compared with the LCID of the given locale.
        /// </summary>
        protected bool IsLocaleSelected(CultureInfo locale) => 
            new CultureInfo(LocalizationUtilities.GetLocaleLanguageChar(_localizedConstantsService.GlobalizationService.CurrentUILocale)).LCID == locale.LCID;

        #endregion
        #region Standard Menu Items

        /// <summary>
        /// Static, so callers can build a separator without a factory instance; a new item is
        /// returned on each call.
        /// </summary>
        public static MenuDataItem GetSeparator()
        {
            return new MenuDataItem(MenuItems.Separator, string.Empty, null, Visibility.Visible, "", false);
        }

        protected MenuDataItem GetLogMenu()
        {
            // The text is the part of the path after the last '/'. If the path has no '/',
            // LastIndexOf returns -1 and the whole path is used.
            return new MenuDataItem(MenuItems.WorkstationLog, Constants.LOG_PATH.Substring(Constants.LOG_PATH.LastIndexOf("/") + 1))
            {
                Command = new RelayCommand(() =>
                {
                    // Opens the log file in Notepad as a separate process.
                    Process.Start("notepad.exe", Constants.LOG_PATH);
                }, false)
            };
        }

        protected MenuDataItem GetCefLogMenu()
        {
            return new MenuDataItem(MenuItems.CefLog, Constants.CEF_LOG_PATH.Substring(Constants.CEF_LOG_PATH.LastIndexOf("/") + 1))
            {
                Command = new RelayCommand(() =>
                {
                    Process.Start("notepad.exe", Constants.CEF_LOG_PATH);
                }, false)
            };
        }

       #endregion
        #endregion
        #region Member Variables

        protected ILocalizedConstantsService _localizedConstantsService;
        private IWindowService _windowService;
        private IMessenger _messenger;
        private IPluginManager _pluginManager;
        private ILog _logger;
        private Dictionary<string, Dictionary<string, MenuItems>> _pluginKeys = new Dictionary<string, Dictionary<string, MenuItems>>();
        /// <summary>
        /// The starting point for plugin ids, taken from the largest integer value among the
        /// MenuItems members.
        /// </summary>
        private int _maxMenuItemValue = Enum.GetValues(typeof(MenuItems)).Cast<int>().Max();
        private Dictionary<string, Dictionary<string, MenuItems>> _pluginMenuCategoryKeys = new Dictionary<string, Dictionary<string, MenuItems>>();
        protected Dictionary<MenuItems, Func<MenuDataItem>> _menuItems;
        protected Dictionary<PluginActions, Func<string, MenuItems, PluginMenuItemDTO, PluginMenuDataItem>> _pluginActionMenuItems;

        #endregion
    }
}
