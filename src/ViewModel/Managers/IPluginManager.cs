/*
 * Manages plugin packages. Init takes a developer-mode flag. The manager exposes the available
 * packages by key, their names and enabled state, and the top, window and context menu entries,
 * object editors, smart folders and properties tabs that plugins contribute. Package access goes
 * through the IPluginLoader it exposes. GetSmartFolders and GetPropertiesTabs take the
 * application's default data and return lists of the same element types as those defaults.
 */
using System.Collections.Generic;
using System.Globalization;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.ViewModel.Managers
{
    public interface IPluginManager
    {
        void Init(bool isDeveloperMode);
        /// <summary>
        /// Keyed by string; this is the same dictionary type that IPluginLoader.GetPluginPackages
        /// returns.
        /// </summary>
        Dictionary<string, PluginPackageDTO> AvailablePackages { get; }

        List<PluginStringEntryDTO> ExtractStringResources(PluginPackageDTO package, CultureInfo localeCulture);

        IEnumerable<PluginMenuItemDTO> GetMenuData();

        IEnumerable<IPluginMenuItem> GetTopMenuDTOs();
        IEnumerable<PluginMenuCategoryDTO> GetTopMenuCategoryDTOs();
        IEnumerable<PluginMenuItemDTO> GetTopMenuCategoryItems();
        /// <summary>
        /// windowInfoKey narrows the result to one plugin window's menu items, whereas
        /// GetTopMenuDTOs takes no key.
        /// </summary>
        IEnumerable<IPluginMenuItem> GetWindowTopMenuDTOs(string windowInfoKey);
        IEnumerable<PluginMenuCategoryDTO> GetWindowMenuCategoryDTOs(string windowInfoKey);
        IEnumerable<IPluginMenuItem> GetContextMenuDTOs();

        IEnumerable<PluginObjectEditorDTO> GetObjectEditorDTOs();
        IEnumerable<PluginSmartFolderDTO> GetSmartFolderDTOs();
        List<WidgetCollectionDataItem<SmartFolder>> GetSmartFolders(ISmartFolderData smartFolderData, ISmartFolderCtrlViewModel smartFolderCtrlViewModel);

        string GetPackageName(string packageKey);

        bool IsEnabled(string pluginKey);

        /// <summary>
        /// Uses the same string key as IsEnabled, and the desired state is passed explicitly as
        /// enabled.
        /// </summary>
        void EnablePlugin(string key, bool enabled);

        /// <summary>
        /// Finds the plugin by folder name ("Report Manipulation Plugin").
        /// </summary>
        /// <param name="folderName">The plugin folder.</param>
        /// <returns></returns>
        PluginPackageDTO FindPluginByFolderName(string folderName);
        IPluginLoader PluginLoader { get; }
        string RootFolder { get; }

        /// <summary>
        /// Gets all properties tabs of all plugins
        /// </summary>
        /// <param name="defaultPropertiesTabs">Default properties tabs</param>
        /// <param name="clientObjectType">Client Type </param>
        /// <param name="parentWindowId">Parent Window Id</param>
        /// <returns></returns>
        List<WidgetCollectionDataItem<IPropertiesTabViewModel>> GetPropertiesTabs
            (List<WidgetCollectionDataItem<IPropertiesTabViewModel>> defaultPropertiesTabs,
                ClientObjectType clientObjectType, string parentWindowId);

        /// <summary>
        /// This method and GetWindowInfoDTO both look up a single entry by package id plus a key
        /// inside that package.
        /// </summary>
        PluginMenuItemDTO GetMenuItemDTO(string packageId, string menuKey);
        PluginWindowConfigurationDTO GetWindowInfoDTO(string packageId, string menuWindowKey);
    }
}
