/*
 * Configures the menu bar for a plugin browser window. For each menu id it registers a factory
 * lambda that builds a fresh MenuDataItem bound to a command of the supplied view model, and it
 * adds a builder for the new-card plugin action. Top-level menus share OpenTopSubmenuCommand,
 * while leaf items get their own commands. The Window menu refills its open-window list on every
 * refresh. Once both tables are filled, plugin menus and categories are created for the view
 * model's window.
 */
using System.Windows;
using Workstation.ViewModel.Enums;
using Workstation.View.Services;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO.Plugin;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
	public class PluginBrowserMenuFactory : MenuFactoryBase, IPluginBrowserMenuFactory
	{
		public PluginBrowserMenuFactory(IPluginBrowserMenuItemViewModel pluginBrowserMenuItemViewModel,
			ILocalizedConstantsService localizedConstantsService,
			IWindowService windowService, IMessenger messenger, IPluginManager pluginManager)
			: base(localizedConstantsService, windowService, messenger, pluginManager)
		{
			// The property is assigned before the registrations. The lambdas read it only when
			// invoked, so each call picks up the current view model.
			PluginBrowserMenuItemViewModel = pluginBrowserMenuItemViewModel;

			_menuItems[MenuItems.File] = () => new MenuDataItem(MenuItems.File,
				_localizedConstantsService.FILEMENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand);

			_menuItems[MenuItems.FileCloseWindow] = () => new MenuDataItem(MenuItems.FileCloseWindow,
				_localizedConstantsService.CLOSEWINDOWMENU,
				PluginBrowserMenuItemViewModel.CloseWindowCommand);

			_menuItems[MenuItems.Edit] = () => new MenuDataItem(MenuItems.Edit,
				_localizedConstantsService.EDITMENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand);

			_menuItems[MenuItems.View] = () => new MenuDataItem(MenuItems.View,
				_localizedConstantsService.VIEWMENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand);

			_menuItems[MenuItems.Tools] = () => new MenuDataItem(MenuItems.Tools,
				_localizedConstantsService.TOOLS_MENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand);

			_menuItems[MenuItems.Window] = () => new MenuDataItem(MenuItems.Window,
				_localizedConstantsService.WINDOWMENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand,
				actionOnRefresh: (vm, menu) =>
				{
					PopulateOpenWindowsList(menu, GetViewModel(vm).BringFrontCommand, vm.WindowId);
				});

			_menuItems[MenuItems.WindowBringAllToFront] = () => new MenuDataItem(MenuItems.WindowBringAllToFront,
				_localizedConstantsService.BRINGFRONTMENU,
				PluginBrowserMenuItemViewModel.BringAllFrontCommand);

			_menuItems[MenuItems.Help] = () => new MenuDataItem(MenuItems.Help,
				_localizedConstantsService.HELPMENU,
				PluginBrowserMenuItemViewModel.OpenTopSubmenuCommand);

			_menuItems[MenuItems.HelpOnline] = () => new MenuDataItem(MenuItems.HelpOnline,
				_localizedConstantsService.ONLINEHELPMENU,
				PluginBrowserMenuItemViewModel.OnlineHelpCommand);

			_menuItems[MenuItems.HelpPrivacyPolicy] = () => new MenuDataItem(MenuItems.HelpPrivacyPolicy,
				_localizedConstantsService.OnlinePrivacyMenu,
				PluginBrowserMenuItemViewModel.OnlinePrivacyCommand);

			_menuItems[MenuItems.HelpAbout] = () => new MenuDataItem(MenuItems.HelpAbout,
				_localizedConstantsService.ABOUTWORKSTATIONMENU,
				PluginBrowserMenuItemViewModel.AboutCommand);


			// Given a window id, a menu id and a plugin descriptor, this builds a plugin item with
			// the hyper-card icon. It uses the descriptor's PackageId, the messenger and the
			// create command.
			_pluginActionMenuItems[PluginActions.NewCard] = (windowId, menuId, dto) => new PluginMenuDataItem(dto.PackageId, windowId, menuId,
				_localizedConstantsService.NewHyperCardMenu, dto, messenger, PluginBrowserMenuItemViewModel.CreateHyperCardCommand, MenuIcon.HyperCard);

			// Called only after every entry above is registered and the view model property is
			// set.
			CreatePluginMenus(PluginBrowserMenuItemViewModel.WindowId);
			CreatePluginMenuCategories(PluginBrowserMenuItemViewModel, PluginBrowserMenuItemViewModel.WindowInfoKey);
		}

		public IPluginBrowserMenuItemViewModel PluginBrowserMenuItemViewModel { get; private set; }

		private IPluginBrowserMenuItemViewModel GetViewModel(IWorkstationViewModelBase vm)
		{
			// An "as" cast, so any other view model type yields null rather than an exception.
			return vm as IPluginBrowserMenuItemViewModel;
		}
	}
}
