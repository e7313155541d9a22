/*
 * Builds the menu bar for the plugin browser window. A PluginBrowserMenuFactory built from the
 * constructor's dependencies supplies each menu. GetTopMenus fills fixed File, Window and Help
 * entries, hands the list to the base class along with the plugin's package id and window key, and
 * finally has each top menu extract its children.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using System.Collections.Generic;

namespace Workstation.ViewModel.Services.Menu
{
    public class PluginBrowserMenuService : MenuServicesBase
    {
        IPluginBrowserMenuFactory _menuFactory;
        IPluginBrowserMenuItemViewModel _viewModel;

        public PluginBrowserMenuService(
            IPluginBrowserMenuItemViewModel viewModel, 
            ILocalizedConstantsService localizedConstantsService, 
            IWindowService windowService, 
            IMessenger messenger, 
            IPluginManager pluginManager)
            : base(pluginManager)
        {
            // Only viewModel is checked here; the other dependencies go straight to the factory.
            viewModel.EnsureObjectNotNull(nameof(viewModel));

            // Kept for the PackageId and WindowInfoKey read on every GetTopMenus call.
            _viewModel = viewModel;

            _menuFactory = new PluginBrowserMenuFactory(
                viewModel,
                localizedConstantsService,
                windowService,
                messenger,
                pluginManager);
        }

        public List<MenuDataItem> GetTopMenus()
        {
            MenuDataItem fileMenuDataItem = _menuFactory.GetMenu(MenuItems.File);
            fileMenuDataItem.MenuList.AddItemToSection(
                MenuSectionType.Other,
                _menuFactory.GetMenu(MenuItems.FileCloseWindow));

            MenuDataItem windowMenuDataItem = _menuFactory.GetMenu(MenuItems.Window);
            windowMenuDataItem.MenuList.AddItemToSection(
                MenuSectionType.Main,
                _menuFactory.GetMenu(MenuItems.WindowBringAllToFront));
            
            MenuDataItem helpMenuDataItem = _menuFactory.GetMenu(MenuItems.Help);
            // These are added with the default index, so they append in call order: Online,
            // Privacy Policy, About.
            helpMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpOnline));
            helpMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpPrivacyPolicy));
            helpMenuDataItem.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpAbout));
            
            List<MenuDataItem> topMenus = new List<MenuDataItem>()
            {
                fileMenuDataItem,
                windowMenuDataItem,
                helpMenuDataItem
            };

            // Both base-class passes return the list, so each result replaces topMenus and the
            // second pass works on the output of the first.
            topMenus = PopulatePluginWindowMenuCategories(_viewModel.PackageId, _viewModel.WindowInfoKey, topMenus, _menuFactory);
            topMenus = PopulatePluginWindowTopMenus(_viewModel.PackageId, _viewModel.WindowInfoKey, topMenus, _menuFactory);

            // Runs last so it sees the final list returned by both passes.
            foreach (MenuDataItem topMenu in topMenus)
            {
                topMenu.ExtractChildren();
            }

            return topMenus;
        }
    }
}
