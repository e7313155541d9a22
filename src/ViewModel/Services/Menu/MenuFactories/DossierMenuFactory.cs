/*
 * Builds the dossier window's menu bar as a table of lazy factories. The constructor stores, under
 * each MenuItems key in the inherited _menuItems dictionary, a lambda that creates a MenuDataItem
 * or DossierMenuDataItem only when it is invoked, and then calls CreatePluginMenus. Most plain
 * entries bind a command from DossierMenuItemViewModel. Wrapped entries take their state from a
 * dossier editor menu item through the GetWrappedOnetierMenu overloads, which all end in one
 * builder and each attach an ActionOnRefresh callback that re-reads the editor item and recomputes
 * CommandCanExecute. The factories read DossierMenuItemViewModel when they run, so that property
 * must be assigned before any of them is invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces;
using Workstation.ViewModel.Widgets.Menus;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.Menu.MenuFactories
{
    /// <summary>
    /// Adds dossier-specific entries on top of MenuFactoryBase, which supplies _menuItems,
    /// _localizedConstantsService, PopulateOpenWindowsList and CreatePluginMenus.
    /// </summary>
    public class DossierMenuFactory : MenuFactoryBase, IDossierMenuFactory
    {
        /// <summary>
        /// Refresh callback for the Export To PDF entry, which passes it to the
        /// GetWrappedOnetierMenu overload that takes actionOnRefresh, so it replaces the default
        /// refresh and skips the CanEditDossier check. It is an instance field initializer, which
        /// cannot call instance members, so it casts with 'as' itself instead of calling
        /// GetViewModel.
        /// </summary>
        private Action<IWorkstationViewModelBase, MenuDataItem> RefreshExportToPDF = (vm, menu) =>
        {
            var dossierEditorMenuItemVM = vm as IDossierMenuItemViewModel;
            var dossierMenu = menu as IDossierMenuDataItem;

            // A refresh for a menu that is not a dossier item, or one with no editor, changes
            // nothing, so the entry keeps the state it had from the previous refresh.
            if (dossierMenu != null && dossierEditorMenuItemVM?.DossierEditor != null)
            {
                // Re-fetches the editor's item on every refresh so the entry reflects the editor's
                // current state rather than the snapshot taken when the entry was built.
                dossierMenu.DossierMenu = dossierEditorMenuItemVM.DossierEditor.GetMenuItem(DesktopMenus.MainDossierDelivery_ExportToPDF);
                var status = dossierEditorMenuItemVM.DossierEditorStatus;
                // Export is blocked only during the two rendering states; every other status,
                // including ones where the dossier cannot be edited, first sets the entry to
                // enabled.
                if (status == DossierEditorStatus.RenderingStarting || status == DossierEditorStatus.RenderingIsInRenderingLoop)
                {
                    // Disable export pdf button while dossier is been exporting
                    dossierMenu.CommandCanExecute = false;
                }
                else
                {
                    dossierMenu.CommandCanExecute = true;
                }

                // Disable pdf export in config mode, since PDF is not supported in Config
                if (dossierEditorMenuItemVM.IsConfigMode)
                {
                    // Checked last so that config mode overrides the status result: in config mode
                    // the outcome is false whatever the rendering status.
                    dossierMenu.CommandCanExecute = false;
                }
            }
        };

        /// <summary>
        /// Registers factories only; no MenuDataItem is built here. Each lambda reads
        /// DossierMenuItemViewModel and its editor when it is invoked later, so the order of
        /// registration has no effect on the state of the items.
        /// </summary>
        public DossierMenuFactory(
            ILocalizedConstantsService localizedConstantsService, 
            IWindowService windowService, 
            GalaSoft.MvvmLight.Messaging.IMessenger messenger, 
            IPluginManager pluginManager) : base(localizedConstantsService, windowService, messenger, pluginManager)
        {
            // Top-level entries such as File, Insert and Format bind OpenTopSubmenuCommand, which
            // is shared by every top-level entry, instead of having an action of their own.
            _menuItems[MenuItems.File] = () => 
                new MenuDataItem(id: MenuItems.File,
                                 text: _localizedConstantsService.FILEMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);


            _menuItems[MenuItems.FileNewDossier] = () =>
               new MenuDataItem(id: MenuItems.FileNewDossier,
                                text: _localizedConstantsService.NEWDOSSIERMENU,
                                command: DossierMenuItemViewModel.NewDossierCommand,
                                visibility: Visibility.Visible,
                                tooltip: "",
                                visibilityPredicate: null,
                                actionOnRefresh: null,
                                icon: MenuIcon.NewDossier);

            _menuItems[MenuItems.FileNewApplicationWindow] = () =>
               new MenuDataItem(id: MenuItems.FileNewApplicationWindow,
                                text: _localizedConstantsService.NEWWORKSTATIONMENU,
                                command: DossierMenuItemViewModel.NewApplicationCommand,
                                visibility: Visibility.Visible,
                                tooltip: "",
                                visibilityPredicate: null,
                                actionOnRefresh: null,
                                icon: MenuIcon.Unset);

            // Named argument canExecute selects the first GetWrappedOnetierMenu overload, so Save
            // is enabled only outside config mode, while the editor status allows editing, and
            // while CanSave returns true.
            _menuItems[MenuItems.FileDossierSave] = () => GetWrappedOnetierMenu(id: MenuItems.FileDossierSave,
                              oneTierMenuType: DesktopMenus.MainLibraryProject_Save,
                              overwriteText: string.Empty,
                              canExecute: vm => CanSave(GetViewModel(vm)));

            // Same pattern as Save, but with CanSaveAs, which skips the permission check on the
            // selected object.
            _menuItems[MenuItems.FileDossierSaveAs] = () => GetWrappedOnetierMenu(id: MenuItems.FileDossierSaveAs,
                              oneTierMenuType: DesktopMenus.MainLibraryProject_SaveAs,
                              overwriteText: string.Empty,
                              canExecute: vm => CanSaveAs(GetViewModel(vm)));


            // Passing only overwriteText also resolves to the first overload, because the other
            // two overloads require a predicate or an actionOnRefresh that has no default; the
            // config-mode and CanEditDossier checks therefore apply here.
            _menuItems[MenuItems.FileDossierProperties] = () => GetWrappedOnetierMenu(id: MenuItems.FileDossierProperties,
                                                               oneTierMenuType: DesktopMenus.MainLibraryProject_DossierProperties,
                                                               overwriteText: _localizedConstantsService.DOSSIER_PROPERTIES_MENU);

            // Downloads EVRELOR file
            _menuItems[MenuItems.FileDownloadEVRELORFile] = () =>
                new MenuDataItem(id: MenuItems.FileDownloadEVRELORFile,
                                 text: _localizedConstantsService.DOWNLOAD_EVRELOR_FILE_MENU,
                                 command: DossierMenuItemViewModel.DownloadToFileCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // Export To PDF
            _menuItems[MenuItems.FileExportPDF] = () => GetWrappedOnetierMenu(id: MenuItems.FileExportPDF,
                                                                              oneTierMenuType: DesktopMenus.MainDossierDelivery_ExportToPDF,
                                                                              overwriteText: _localizedConstantsService.EXPORT_TO_PDF,
                                                                              actionOnRefresh: RefreshExportToPDF);

            // Plain entries like this one are built fresh by each factory call, with an empty
            // tooltip and no visibility predicate or refresh callback, so their state never
            // changes after creation.
            _menuItems[MenuItems.FileCloseWindow] = () =>
                new MenuDataItem(id: MenuItems.FileCloseWindow,
                                 text: _localizedConstantsService.CLOSEWINDOWMENU,
                                 command: DossierMenuItemViewModel.CloseWindowCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.Insert] = () =>
                new MenuDataItem(id: MenuItems.Insert,
                                 text: _localizedConstantsService.INSERTMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.InsertBrowse] = () =>
                new MenuDataItem(id: MenuItems.InsertBrowse,
                                 text: _localizedConstantsService.BROWSEOBJECTS_MENU,
                                 command: DossierMenuItemViewModel.CreateInsertWindowCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // Has no command of its own; only its text and visibility are set here.
            _menuItems[MenuItems.InsertDataset] = () =>
                new MenuDataItem(id: MenuItems.InsertDataset,
                                 text: _localizedConstantsService.InsertDatasetMenu,
                                 command: null,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

             _menuItems[MenuItems.ImportNewDataset] = () =>
                new MenuDataItem(id: MenuItems.ImportNewDataset,
                                 text: _localizedConstantsService.ImportNewDatasetMenu,
                                 command: DossierMenuItemViewModel.AddNewDatasetCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.ImportExistingDataset] = () =>
                new MenuDataItem(id: MenuItems.ImportExistingDataset,
                                 text: _localizedConstantsService.ImportExistingDatasetMenu,
                                 command: DossierMenuItemViewModel.AddExistingDatasetCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.ImportExistingObject] = () =>
                new MenuDataItem(id: MenuItems.ImportExistingObject,
                                 text: _localizedConstantsService.ImportExistingObjectMenu,
                                 command: DossierMenuItemViewModel.AddExistingDataSourceCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // The Format refresh callback rebuilds its built-in palette children around the
            // FormatBuiltInPalettes placeholder each time the menu is refreshed.
            _menuItems[MenuItems.Format] = () =>
                new MenuDataItem(id: MenuItems.Format,
                                 text: _localizedConstantsService.FORMATMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: (vm, menu) => RefreshPaletteMenus(menu, GetViewModel(vm)),
                                 icon: MenuIcon.Unset);

            // Shared enabled rule for the theme entries and the new-palette entry. Unlike the
            // first GetWrappedOnetierMenu overload, it does not look at IsConfigMode.
            Func<IDossierMenuItemViewModel, bool> formatMenuEnabledPredicate = vm => vm.DossierEditorStatus.CanEditDossier();

            // Passes DossierMenuItemViewModel as it is at factory-call time; the dark theme
            // refresh reads its theme flags from that captured object, not from the view model
            // given to the refresh.
            _menuItems[MenuItems.FormatDarkTheme] = () => GetDarkThemeMenu(DossierMenuItemViewModel, formatMenuEnabledPredicate);

            // Named argument canExecutePredicate selects the second overload, so this entry's
            // enabled state is exactly formatMenuEnabledPredicate, with no config-mode check.
            _menuItems[MenuItems.FormatLightTheme] = () => GetWrappedOnetierMenu(
                id: MenuItems.FormatLightTheme,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_LightDossierTheme,
                canExecutePredicate: formatMenuEnabledPredicate,
                overwriteText: _localizedConstantsService.DossierLightThemeMenu);

            _menuItems[MenuItems.FormatDefaultTheme] = () => GetWrappedOnetierMenu(
                id: MenuItems.FormatDefaultTheme,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_DefaultDossierTheme,
                canExecutePredicate: formatMenuEnabledPredicate,
                overwriteText: _localizedConstantsService.DOSSIER_DEFAULT_THEME_MENU);

            // Starts with no children and no command; RefreshCustomThemeMenus fills Children or
            // collapses the entry on refresh. The visibility predicate always returns true.
            _menuItems[MenuItems.FormatCustomThemes] = () => new MenuDataItem(id: MenuItems.FormatCustomThemes,
                                                                             text: _localizedConstantsService.CustomThemesMenu,
                                                                             command: null,
                                                                             visibility: Visibility.Visible,
                                                                             actionOnRefresh: (vm, menu) => RefreshCustomThemeMenus(menu, GetViewModel(vm)),
                                                                             visibilityPredicate: (vm) => true);

            // Collapsed, empty anchor that RefreshPaletteMenus uses to locate where built-in
            // palettes are inserted among the Format children.
            _menuItems[MenuItems.FormatBuiltInPalettes] = () => GetBuiltInPalettePlaceHolder();

            // Only id and type are given, so the first overload applies its default rule: enabled
            // outside config mode while the status allows editing.
            _menuItems[MenuItems.FormatObject] = () => GetWrappedOnetierMenu(
                id: MenuItems.FormatObject,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ObjectFormatting);

            _menuItems[MenuItems.FormatDossierFormatting] = () => GetWrappedOnetierMenu(
                id: MenuItems.FormatDossierFormatting,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_DossierFormatting,
                overwriteText: _localizedConstantsService.DOSSIER_FORMATTING_MENU);

            // Same lifecycle as the custom themes entry, but its children come from
            // GetPaletteMenuList for custom palettes.
            _menuItems[MenuItems.FormatCustomPalettes] = () => new MenuDataItem(id: MenuItems.FormatCustomPalettes,
                                                                                text: _localizedConstantsService.CustomPalettesMenu,
                                                                                command: null,
                                                                                visibility: Visibility.Visible,
                                                                                actionOnRefresh: (vm, menu) => RefreshCustomPaletteMenus(menu, GetViewModel(vm)),
                                                                                visibilityPredicate: (vm) => true);

            // Hidden while the work mode is UnsavedNewDossier or EmptyLiveDossier, and enabled
            // only when formatMenuEnabledPredicate holds.
            _menuItems[MenuItems.FormatNewCustomPalette] = () => GetWrappedOnetierMenu(
                id: MenuItems.FormatNewCustomPalette,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_CreateNewCustomPalette,
                canExecutePredicate: formatMenuEnabledPredicate,
                visibilityPredicate: vm => (GetViewModel(vm).WorkMode != DossierEditorWorkMode.UnsavedNewDossier && GetViewModel(vm).WorkMode != DossierEditorWorkMode.EmptyLiveDossier),
                overwriteText: _localizedConstantsService.CreateNewPaletteMenu);

            // Tools
            _menuItems[MenuItems.Tools] = () =>
                new MenuDataItem(id: MenuItems.Tools,
                                 text: _localizedConstantsService.TOOLS_MENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.ToolsDownloadR] = () =>
                new MenuDataItem(id: MenuItems.ToolsDownloadR,
                                 text: _localizedConstantsService.DOWNLOAD_R_MENU,
                                 command: DossierMenuItemViewModel.DownloadRCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // Share
            _menuItems[MenuItems.Share] = () =>
               new MenuDataItem(id: MenuItems.Share,
                                text: _localizedConstantsService.SHARE_OBJECT_MENU,
                                command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                visibility: Visibility.Visible,
                                tooltip: "",
                                visibilityPredicate: null,
                                actionOnRefresh: null,
                                icon: MenuIcon.Unset);

            _menuItems[MenuItems.ShareGetLink] = () =>
                new MenuDataItem(id: MenuItems.ShareGetLink,
                                 text: _localizedConstantsService.GET_LINK_MENU,
                                 command: DossierMenuItemViewModel.GetShareLinkCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // Shown only when IsAppWorkstation compares equal to true; in every other case the
            // entry is hidden.
            _menuItems[MenuItems.ShareSendToLibrary] = () =>
                new MenuDataItem(id: MenuItems.ShareSendToLibrary,
                                 text: _localizedConstantsService.LibraryAccessMenu,
                                 command: DossierMenuItemViewModel.SendToLibrariesCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: vm => GetViewModel(vm).IsAppWorkstation == true,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.View] = () =>
                new MenuDataItem(id: MenuItems.View,
                                 text: _localizedConstantsService.VIEWMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // The View panel toggles all use the first overload's default rule, so none of them
            // can be executed in config mode or while the editor status disallows editing.
            _menuItems[MenuItems.ViewContentsPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewContentsPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewContentsPanel);

            _menuItems[MenuItems.ViewDatasetPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewDatasetPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewDatasetsPanel);

            _menuItems[MenuItems.ViewEditorPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewEditorPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewEditorPanel);

            _menuItems[MenuItems.ViewFilterPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewFilterPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewFilterPanel);

            _menuItems[MenuItems.ViewFormatPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewFormatPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewFormatPanel);

            _menuItems[MenuItems.ViewVisualizationGallery] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewVisualizationGallery,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewVisualizationGallery);

            _menuItems[MenuItems.ViewLayerPanel] = () => GetWrappedOnetierMenu(
                id: MenuItems.ViewLayerPanel,
                oneTierMenuType: DesktopMenus.MainDossierDelivery_ViewLayerPanel);

            // Presentation mode has its own refresh and visibility rules instead of the default
            // wrapped-menu rule.
            _menuItems[MenuItems.ViewSwitchPresentationMode] = () => GetSwitchPresentationModeMenu(MenuItems.ViewSwitchPresentationMode);

            // On refresh, the Window entry's list of open windows is rebuilt, with the current
            // window's WindowId passed along to PopulateOpenWindowsList.
            _menuItems[MenuItems.Window] = () =>
                new MenuDataItem(id: MenuItems.Window,
                                 text: _localizedConstantsService.WINDOWMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: (vm, menu) => PopulateOpenWindowsList(menu, GetViewModel(vm).BringFrontCommand, vm.WindowId),
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.WindowBringAllToFront] = () =>
                new MenuDataItem(id: MenuItems.WindowBringAllToFront,
                                 text: _localizedConstantsService.BRINGFRONTMENU,
                                 command: DossierMenuItemViewModel.BringAllFrontCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            // Help
            _menuItems[MenuItems.Help] = () =>
                new MenuDataItem(id: MenuItems.Help,
                                 text: _localizedConstantsService.HELPMENU,
                                 command: DossierMenuItemViewModel.OpenTopSubmenuCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.HelpOnline] = () =>
                new MenuDataItem(id: MenuItems.HelpOnline,
                                 text: _localizedConstantsService.ONLINEHELPMENU,
                                 command: DossierMenuItemViewModel.OnlineHelpCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.HelpPrivacyPolicy] = () =>
                new MenuDataItem(id: MenuItems.HelpPrivacyPolicy,
                                 text: _localizedConstantsService.OnlinePrivacyMenu,
                                 command: DossierMenuItemViewModel.OnlinePrivacyCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.HelpAbout] = () =>
                new MenuDataItem(id: MenuItems.HelpAbout,
                                 text: _localizedConstantsService.ABOUTWORKSTATIONMENU,
                                 command: DossierMenuItemViewModel.AboutCommand,
                                 visibility: Visibility.Visible,
                                 tooltip: "",
                                 visibilityPredicate: null,
                                 actionOnRefresh: null,
                                 icon: MenuIcon.Unset);

            _menuItems[MenuItems.HelpDossier] = () =>
               new MenuDataItem(id: MenuItems.HelpDossier,
                                text: _localizedConstantsService.DossierHelpMenu,
                                command: DossierMenuItemViewModel.OnlineDossierHelpCommand,
                                visibility: Visibility.Visible,
                                tooltip: "",
                                visibilityPredicate: null,
                                actionOnRefresh: null,
                                icon: MenuIcon.Unset);

            // Runs after every built-in key is registered, with an empty string as its argument.
            CreatePluginMenus(string.Empty);
        }
        /// <summary>
        /// Source of every command bound above and of the editor used when wrapped items are first
        /// built; it must be set before any factory runs.
        /// </summary>
        public IDossierMenuItemViewModel DossierMenuItemViewModel { get; set; }

        /// <summary>
        /// Returns null when vm does not implement IDossierMenuItemViewModel; the refresh callbacks
        /// test the result with ?. before using it.
        /// </summary>
        private IDossierMenuItemViewModel GetViewModel(IWorkstationViewModelBase vm)
        {
            return vm as IDossierMenuItemViewModel;
        }

        /// <summary>
        /// Entry point for the common case. It folds three checks into one predicate evaluated on
        /// each refresh. Example: with canExecute null, outside config mode and with a status that
        /// allows editing, the predicate yields false &amp;&amp; ... only if one of the first two
        /// fails, otherwise the null canExecute falls back to true, so the result is true.
        /// </summary>
        private DossierMenuDataItem GetWrappedOnetierMenu(MenuItems id,
                                                         DesktopMenus oneTierMenuType,
                                                         string overwriteText = "",
                                                         Predicate<IWorkstationViewModelBase> visibilityPredicate = null, 
                                                         Func<IDossierMenuItemViewModel, bool> canExecute = null)
        {
            // The && chain stops at the first false, so canExecute runs only when the view model
            // is outside config mode and the status allows editing.
            Func<IDossierMenuItemViewModel, bool> commandEnabled = dossierMenuVM => !dossierMenuVM.IsConfigMode 
                                                                          && dossierMenuVM.DossierEditorStatus.CanEditDossier() 
                                                                          && (canExecute?.Invoke(dossierMenuVM) ?? true);
            return GetWrappedOnetierMenu(id, oneTierMenuType, commandEnabled, visibilityPredicate, overwriteText);
        }

        private DossierMenuDataItem GetWrappedOnetierMenu(MenuItems id,
                                                         DesktopMenus oneTierMenuType,
                                                         Func<IDossierMenuItemViewModel, bool> canExecutePredicate,
                                                         Predicate<IWorkstationViewModelBase> visibilityPredicate = null,
                                                         string overwriteText = "")
        {

            // Default refresh shared by the first two overloads: it re-fetches the editor item for
            // oneTierMenuType and re-evaluates the enabled predicate against the view model passed
            // to the refresh.
            Action<IWorkstationViewModelBase, MenuDataItem> actionOnRefreshFunc = (vm, menu) =>
            {

                var dossierEditorMenuItemVM = GetViewModel(vm);
                var dossierMenu = menu as IDossierMenuDataItem;

                if (dossierMenu != null && dossierEditorMenuItemVM?.DossierEditor != null)
                {
                    dossierMenu.DossierMenu = dossierEditorMenuItemVM.DossierEditor.GetMenuItem(oneTierMenuType);
                    // A null predicate leaves the entry enabled whenever the refresh runs.
                    dossierMenu.CommandCanExecute = canExecutePredicate?.Invoke(dossierEditorMenuItemVM) ?? true;
                }
            };

            return GetWrappedOnetierMenu(id, oneTierMenuType, overwriteText, actionOnRefreshFunc, visibilityPredicate);
        }

        /// <summary>
        /// Final builder that all wrapped entries pass through. It takes the initial editor item
        /// from DossierMenuItemViewModel; later refreshes use the view model passed to
        /// ActionOnRefresh.
        /// </summary>
        private DossierMenuDataItem GetWrappedOnetierMenu(MenuItems id,
                                                         DesktopMenus oneTierMenuType,
                                                         string overwriteText,
                                                         Action<IWorkstationViewModelBase, MenuDataItem> actionOnRefresh,
                                                         Predicate<IWorkstationViewModelBase> visibilityPredicate = null)
        {
            // With no editor there is nothing to wrap, so the factory returns null instead of an
            // item; callers of the factory receive null for that key.
            if (DossierMenuItemViewModel.DossierEditor == null)
            {
                return null;
            }

            var desktopMenu = new DossierMenuDataItem(id);
            desktopMenu.DossierMenu = DossierMenuItemViewModel.DossierEditor.GetMenuItem(oneTierMenuType);
            // Any non-empty overwriteText replaces the menu text and sets the overwrite flag. With
            // an empty string neither Text nor ShouldOverwriteMenuText is touched here.
            if (overwriteText != string.Empty)
            {
                desktopMenu.ShouldOverwriteMenuText = true;
                desktopMenu.Text = overwriteText;
            }

            // Both are stored as given, so a null visibility predicate is stored as null.
            desktopMenu.ActionOnRefresh = actionOnRefresh;
            desktopMenu.VisibilityPredicate = visibilityPredicate;

            return desktopMenu;
        }

        /// <summary>
        /// Builds the presentation-mode toggle with the same enabled rules as Export To PDF, plus a
        /// visibility rule tied to the editor status.
        /// </summary>
        private DossierMenuDataItem GetSwitchPresentationModeMenu(MenuItems id)
        {
            var desktopMenuType = DesktopMenus.MainDossierDelivery_EditPresentationMode;
            Action<IWorkstationViewModelBase, MenuDataItem> actionOnRefreshFunc = (vm, menu) =>
            {

                var dossierEditorMenuItemVM = vm as IDossierMenuItemViewModel;
                var dossierMenu = menu as IDossierMenuDataItem;

                if (dossierMenu != null && dossierEditorMenuItemVM?.DossierEditor != null)
                {
                    dossierMenu.DossierMenu = dossierEditorMenuItemVM.DossierEditor.GetMenuItem(desktopMenuType);

                    var status = dossierEditorMenuItemVM.DossierEditorStatus;
                    // Only the two rendering states block the toggle; CanEditDossier is not
                    // consulted here.
                    if (status == DossierEditorStatus.RenderingStarting || status == DossierEditorStatus.RenderingIsInRenderingLoop)
                    {
                        // Disable SwitchPresentationMode button while dossier is been exporting/rendering
                        dossierMenu.CommandCanExecute = false;
                    }
                    else
                    {
                        dossierMenu.CommandCanExecute = true;
                    }

                    // Disable SwitchPresentationMode button in config mode.
                    if (dossierEditorMenuItemVM.IsConfigMode)
                    {
                        // Applied after the status check so that config mode always disables the
                        // toggle, whatever the status.
                        dossierMenu.CommandCanExecute = false;
                    }
                }
            };

            // Hides the toggle only while the status is MenusOnly; every other status keeps it
            // visible.
            Predicate<IWorkstationViewModelBase> visibilityPredicate = vm =>
            {
                var dossierEditorMenuItemVM = vm as IDossierMenuItemViewModel;
                if (dossierEditorMenuItemVM.DossierEditorStatus == DossierEditorStatus.MenusOnly)
                {
                    return false;
                }

                return true;
            };

            // Passes string.Empty, so the editor item's own text is not overwritten.
            return GetWrappedOnetierMenu(id, desktopMenuType, string.Empty, actionOnRefreshFunc, visibilityPredicate);
        }

        /// <summary>
        /// Mirrors the editor's custom theme list into child entries, or collapses the parent when
        /// there is none.
        /// </summary>
        private void RefreshCustomThemeMenus(MenuDataItem menu, IDossierMenuItemViewModel dossierMenuItemViewModel)
        {
            // With no editor, the ?. yields null instead of calling GetMenuItems.
            var customDossierThemes = dossierMenuItemViewModel.DossierEditor?.GetMenuItems(DesktopMenus.MainDossierDelivery_CustomDossierThemes);
            if (!customDossierThemes.IsEmpty())
            {
                var customThemeMenuitems = new List<MenuDataItem>();

                // Each child gets the shared FormatTheme id, so children are told apart by their
                // DossierMenu and not by Id.
                foreach (var dossierTheme in customDossierThemes)
                {
                    var dossierMenu = new DossierMenuDataItem(MenuItems.FormatTheme);
                    // Enabled state is taken once, when the child is built; a later status change
                    // needs another refresh to show.
                    dossierMenu.CommandCanExecute = dossierMenuItemViewModel.DossierEditorStatus.CanEditDossier();
                    dossierMenu.DossierMenu = dossierTheme; 
                    customThemeMenuitems.Add(dossierMenu);
                }

                // Replaces the whole child list, so themes from an earlier refresh do not pile up.
                menu.Children = customThemeMenuitems;
            }
            else
            {
                // Only Visibility changes when the list is empty; the Children from an earlier
                // refresh are not cleared.
                menu.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Same shape as RefreshCustomThemeMenus, but its children come from GetPaletteMenuList, so
        /// long names are truncated.
        /// </summary>
        private void RefreshCustomPaletteMenus(MenuDataItem menu, IDossierMenuItemViewModel dossierMenuItemViewModel)
        {
            var customDossierPalettes = GetPaletteMenuList(dossierMenuItemViewModel, DesktopMenus.MainDossierDelivery_CustomDossierPalette);
            if (!customDossierPalettes.IsEmpty())
            {
                menu.Children = customDossierPalettes;
            }
            else
            {
                menu.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Keeps the built-in palette children of the Format menu in step with the editor by
        /// splicing them in right after the placeholder.
        /// </summary>
        private void RefreshPaletteMenus(MenuDataItem parent, IDossierMenuItemViewModel vm)
        {
            // Find static "empty" placeholder menu for palettes
            var placeHolderIndex = parent.Children.FindIndex(m => m.Id == MenuItems.FormatBuiltInPalettes);
            // The list is fetched before the placeholder check, so GetMenuItems is called even
            // when no placeholder is found.
            var builtInPaletteList = GetPaletteMenuList(vm, DesktopMenus.MainDossierDelivery_DossierPalette);

            // Without a placeholder, Children is left unchanged.
            if (placeHolderIndex != -1)
            {
                // Removes every direct child with the FormatPalette id, the palettes inserted by
                // the previous refresh. Palettes are only ever inserted after the placeholder, so
                // removing them leaves the index found on the original list valid. Example: [A,
                // placeholder, P1, P2, B] has the placeholder at 1; the filter gives [A,
                // placeholder, B], and new palettes go in at 2.
                var result = parent.Children.Where(m => m.Id != MenuItems.FormatPalette).ToList();
                // When the editor has no palettes, the old ones are still removed, leaving the
                // placeholder and the other entries.
                if (!builtInPaletteList.IsEmpty())
                    result.InsertRange(placeHolderIndex + 1, builtInPaletteList);

                // Children is replaced with a new list instead of being edited in place.
                parent.Children = result;
            }
        }

        /// <summary>
        /// Wraps each editor palette item of the given type in a DossierMenuDataItem; an absent
        /// editor or an empty list gives an empty list, never null.
        /// </summary>
        private static List<MenuDataItem> GetPaletteMenuList(IDossierMenuItemViewModel vm, DesktopMenus paletteType)
        {
            var menuList = new List<MenuDataItem>();
            var menuItems = vm.DossierEditor?.GetMenuItems(paletteType);
            if (!menuItems.IsEmpty())
            {
                foreach (var palette in menuItems)
                {
                    // Every palette child shares the FormatPalette id, which is what
                    // RefreshPaletteMenus filters on.
                    var dossierMenu = new DossierMenuDataItem(MenuItems.FormatPalette);
                    dossierMenu.CommandCanExecute = vm.DossierEditorStatus.CanEditDossier();
                    dossierMenu.DossierMenu = palette;

                    // The ?. makes a null Text compare as not greater than 22, so no truncation or
                    // tooltip is applied.
                    if (dossierMenu.Text?.Length > 22)
                    {
                        // The full name moves to the tooltip before Text is shortened, so it stays
                        // reachable. Example: a 30-character name keeps all 30 characters in
                        // ToolTip, and Text is passed through TruncateString with 22.
                        dossierMenu.ToolTip = dossierMenu.Text;
                        dossierMenu.Text = dossierMenu.Text.TruncateString(22);
                    }
                    menuList.Add(dossierMenu);
                }
            }
            return menuList;
        }

        /// <summary>
        /// Used only as a marker for RefreshPaletteMenus; collapsed with an empty text and a null
        /// command, so it has no visible effect of its own.
        /// </summary>
        private static MenuDataItem GetBuiltInPalettePlaceHolder()
        {
            var emptyPaletteMenu = new MenuDataItem(MenuItems.FormatBuiltInPalettes, String.Empty, null, Visibility.Collapsed);
            return emptyPaletteMenu;
        }


        /// <summary>
        /// Builds the dark theme entry, whose visibility depends on flags stored on
        /// menuItemViewModel rather than on the view model given to the refresh.
        /// </summary>
        private DossierMenuDataItem GetDarkThemeMenu(IDossierMenuItemViewModel menuItemViewModel, Func<IDossierMenuItemViewModel, bool> canExecutePredicate)
        {
            Action<IWorkstationViewModelBase, MenuDataItem> refreshAction = (vm, menu) =>
            {
                var dossierEditorMenuItemVM = GetViewModel(vm);
                var dossierMenu = menu as IDossierMenuDataItem;
                if (dossierMenu != null && dossierEditorMenuItemVM?.DossierEditor != null)
                {
                    dossierMenu.DossierMenu = dossierEditorMenuItemVM.DossierEditor.GetMenuItem(DesktopMenus.MainDossierDelivery_DarkDossierTheme);
                    // While IsOriginalThemeSet is false, every refresh copies the editor item's
                    // Checked state into IsOriginalDarkTheme; this method never sets
                    // IsOriginalThemeSet, so the copying continues until other code does.
                    if (!menuItemViewModel.IsOriginalThemeSet)
                    {
                        menuItemViewModel.IsOriginalDarkTheme = dossierMenu.DossierMenu.Checked;
                    }

                    // Collapses the entry whenever IsOriginalDarkTheme is false; this callback
                    // never sets Visibility back to visible.
                    if (!menuItemViewModel.IsOriginalDarkTheme)
                    {
                        menu.Visibility = Visibility.Collapsed;
                    }
                    // A null predicate leaves the entry enabled; the constructor passes
                    // formatMenuEnabledPredicate.
                    dossierMenu.CommandCanExecute = canExecutePredicate?.Invoke(dossierEditorMenuItemVM) ?? true;
                }
            };
            // Uses the actionOnRefresh overload, so its refresh replaces the default one and
            // applies no config-mode check.
            return GetWrappedOnetierMenu(id: MenuItems.FormatDarkTheme,
                                         oneTierMenuType: DesktopMenus.MainDossierDelivery_DarkDossierTheme,
                                         overwriteText: _localizedConstantsService.DOSSIER_DARK_THEME_MENU,
                                         actionOnRefresh: refreshAction);
        }

        // Check if current dossier is saveable
        private bool CanSave(IDossierMenuItemViewModel vm)
        {
            // Save is blocked during the rendering loop, except for an unsaved new dossier, which
            // falls through to the selection check. Example: work mode UnsavedNewDossier in
            // RenderingIsInRenderingLoop skips this return.
            if (vm.WorkMode != DossierEditorWorkMode.UnsavedNewDossier && vm.DossierEditorStatus == DossierEditorStatus.RenderingIsInRenderingLoop)
            {
                return false;
            }

            // With a selected object, saving needs either a local file or the Save permission.
            // With no selection, the result is true.
            if (vm.SelectedObject != null)
            {
                return vm.SelectedObject.WorkstationObjectType == ClientObjectType.LocalFile
                   || vm.SelectedObject.CanPerformAction(PermissibleActions.Save);
            }

            return true;
        }

        /// <summary>
        /// Same rendering guard as CanSave but without the selection check, so with a selected
        /// object lacking the Save permission, Save As is still allowed.
        /// </summary>
        private bool CanSaveAs(IDossierMenuItemViewModel vm)
        {
            if (vm.WorkMode != DossierEditorWorkMode.UnsavedNewDossier && vm.DossierEditorStatus == DossierEditorStatus.RenderingIsInRenderingLoop)
            {
                return false;
            }

            return true;
        }
    }
}
