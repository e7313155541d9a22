/*
 * Builds the Workstation window's menu bar for a dossier view model. The constructor hands the
 * view model and the window, messaging, localization and plugin services to a DossierMenuFactory,
 * which creates every menu item. GetTopMenus asks that factory for each top-level header and fills
 * its MenuList sections with more factory items. It then passes the list to the base class so
 * plugins can contribute top menus, and calls ExtractChildren on each resulting menu before
 * returning it.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Services.Menu.MenuFactories;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.View.Services;
using GalaSoft.MvvmLight.Messaging;

namespace Workstation.ViewModel.Services.Menu
{
    /// <summary>
    /// Using a view model builds a list of menus to be displayed in the Workstation window
    /// </summary>
    public class DossierMenuService : MenuServicesBase
    {
        /// <summary>
        /// The only source of menu items. It is created and given its view model once, in the
        /// constructor, so every GetTopMenus call reuses the same factory.
        /// </summary>
        private IDossierMenuFactory _menuFactory;

        /// <summary>
        /// pluginManager goes both to the base class, for plugin top menus, and to the factory, so
        /// both use the same plugin set.
        /// </summary>
        public DossierMenuService(IDossierMenuItemViewModel viewModel, ILocalizedConstantsService localizedConstantsService, IWindowService windowService, IMessenger messenger, IPluginManager pluginManager)
            :base(pluginManager)
        {
            // Checks the view model before the factory is built, since every item the factory
            // produces is tied to it.
            ObjectCheckerExtensions.EnsureObjectNotNull(viewModel, "viewModel");

            _menuFactory = new DossierMenuFactory(localizedConstantsService, windowService, messenger, pluginManager);
            // The view model is assigned right after construction and before any GetMenu call, so
            // items built in GetTopMenus see it.
            _menuFactory.DossierMenuItemViewModel = viewModel;
        }


        /// <summary>
        /// Returns the top-level menus in the order File, Insert, Format, Tools, Share, View,
        /// Window, Help, followed by whatever PopulatePluginTopMenus adds or changes. Each top menu
        /// groups its items with MenuSectionType values (Create, Execute, Info, Actions, Main)
        /// instead of a flat list.
        /// </summary>
        public List<MenuDataItem> GetTopMenus()
        {           
            MenuDataItem fileMenu = _menuFactory.GetMenu(MenuItems.File);
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewDossier));            
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.FileNewApplicationWindow));
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileCloseWindow));
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileDossierSave));
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FileDossierSaveAs));
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Info, _menuFactory.GetMenu(MenuItems.FileDossierProperties));            
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileDownloadEVRELORFile));            
            fileMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FileExportPDF));            

            MenuDataItem insertMenu = _menuFactory.GetMenu(MenuItems.Insert);
            insertMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.InsertBrowse));

            // The Dataset submenu is completed first and then nested inside Insert, making it a
            // second-level menu rather than a top-level one.
            MenuDataItem insertDatasetMenu = _menuFactory.GetMenu(MenuItems.InsertDataset);            
            insertDatasetMenu.MenuList.AddItemToSection(MenuSectionType.Create, _menuFactory.GetMenu(MenuItems.ImportNewDataset));
            insertDatasetMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ImportExistingDataset));
            insertDatasetMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.ImportExistingObject));
            // ExtractChildren runs on the Dataset submenu after its three items are added and
            // before it is placed into Insert's Create section. Insert itself is only processed
            // later, in the final loop.
            insertDatasetMenu.ExtractChildren();
            // Adding insertDatasetMenu as an item makes Insert hold Browse in Main and the Dataset
            // submenu in Create.
            insertMenu.MenuList.AddItemToSection(MenuSectionType.Create, insertDatasetMenu);

            MenuDataItem formatMenu = _menuFactory.GetMenu(MenuItems.Format);            
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FormatDefaultTheme));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FormatLightTheme));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FormatDarkTheme));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.FormatCustomThemes));            
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FormatBuiltInPalettes));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FormatCustomPalettes));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.FormatNewCustomPalette));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FormatObject));
            formatMenu.MenuList.AddItemToSection(MenuSectionType.Actions, _menuFactory.GetMenu(MenuItems.FormatDossierFormatting));            

            MenuDataItem toolsMenu = _menuFactory.GetMenu(MenuItems.Tools);
            toolsMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ToolsDownloadR));

            MenuDataItem shareMenu = _menuFactory.GetMenu(MenuItems.Share);
            shareMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ShareGetLink));
            shareMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ShareSendToLibrary));

            MenuDataItem viewMenu = _menuFactory.GetMenu(MenuItems.View);
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewContentsPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewDatasetPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewEditorPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewFilterPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewFormatPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewVisualizationGallery));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.ViewLayerPanel));
            viewMenu.MenuList.AddItemToSection(MenuSectionType.Execute, _menuFactory.GetMenu(MenuItems.ViewSwitchPresentationMode));

            MenuDataItem windowMenu = _menuFactory.GetMenu(MenuItems.Window);
            windowMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.WindowBringAllToFront));

            MenuDataItem helpMenu = _menuFactory.GetMenu(MenuItems.Help);
            helpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpOnline));
            helpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpDossier));
            helpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpPrivacyPolicy));
            helpMenu.MenuList.AddItemToSection(MenuSectionType.Main, _menuFactory.GetMenu(MenuItems.HelpAbout));

            
            // This list is the input for plugin merging, so its order is the starting order of the
            // returned menus.
            var retVal = new List<MenuDataItem> { fileMenu, insertMenu, formatMenu, toolsMenu, shareMenu, viewMenu, windowMenu, helpMenu };
            // The base class receives the same factory, so plugin menus are built with the same
            // services and view model. Its return value replaces retVal, so the loop below
            // processes exactly the list it returns.
            retVal = PopulatePluginTopMenus(retVal, _menuFactory);

            // This runs after plugin merging, so plugin-supplied top menus get the same
            // ExtractChildren step as the built-in ones.
            foreach (var menu in retVal)
            {
                menu.ExtractChildren();
            }

            return retVal;
        }
    }
}
