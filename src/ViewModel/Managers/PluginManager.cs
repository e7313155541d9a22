/*
 * Loads plugin packages from the plugin loader, keeps one script entry function per enabled
 * package, and combines the contributions of enabled packages (menus, windows, object editors,
 * smart folders, property tabs) with the native collections the caller passes in. Init must run
 * before anything else: it fills AvailablePackages and the folder map, then loads entry functions
 * and registers a messenger handler for each enabled package. A command message sent with a
 * package id as token goes through ExecuteCommand and ExecuteJS, which serializes the parameters
 * to JSON, awaits the package function and hands the wrapped result to the message callback.
 * EnablePlugin flips a package's IsEnabled flag, then runs the load or unload pass, and both
 * passes select packages by that flag. The IsEnabled flags on AvailablePackages, the
 * _pluginFunctions map and the smart folder controller captured while building folders are shared
 * by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.DTO.Plugin;
using Workstation.ViewModel.Interfaces;
using Common.Logging;
using Workstation.Model.Domain.Plugin;
using Workstation.Utils;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Messaging;
using Workstation.View.Services;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Utils.Plugin;
using System.Globalization;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Services;
using Workstation.Model.Services;

namespace Workstation.ViewModel.Managers
{
    public class PluginManager : IPluginManager
    {
        /// <summary>
        /// Named after the runtime type's full name in the constructor.
        /// </summary>
        private ILog _logger;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IWorkstationServiceLocator _serviceLocator;
        /// <summary>
        /// Source of RootFolder, which is also passed into every command response.
        /// </summary>
        private IPluginConfiguration _currentConfig;
        /// <summary>
        /// Lowercased package folder mapped to package id. It is rebuilt by LoadAvailablePackages
        /// and read by FindPluginByFolderName.
        /// </summary>
        private Dictionary<string, string> _packageLocations;
        /// <summary>
        /// Entry functions keyed like AvailablePackages. An entry exists only while its package is
        /// loaded, and ExecuteJS indexes this map directly.
        /// </summary>
        private Dictionary<string, Func<object, Task<object>>> _pluginFunctions = new Dictionary<string, Func<object, Task<object>>>();

        /// <summary>
        /// Lookups by package id (FindPluginByFolderName, ExecuteCommand, ExecuteJS) index this
        /// dictionary directly, so they depend on its keys matching the package Ids.
        /// </summary>
        public Dictionary<string, PluginPackageDTO> AvailablePackages { get; private set; }
        public IPluginLoader PluginLoader { get; private set; }
        /// <summary>
        /// Handlers are registered on whatever instance is set when a package loads. Replacing it
        /// later leaves the existing registrations on the old messenger.
        /// </summary>
        public GalaSoft.MvvmLight.Messaging.IMessenger MessengerInstance { get; set; }

        public PluginManager(IMessenger messenger, ILocalizedConstantsService localizedConstantsService, IPluginConfiguration config,
            IPluginLoader pluginLoader, IWorkstationServiceLocator serviceLocator)
        {
            _localizedConstantsService = localizedConstantsService;
            // A null messenger falls back to the shared default instance.
            MessengerInstance = messenger ?? Messenger.Default;
            this._logger = LogManager.GetLogger(this.GetType().FullName);
            this._currentConfig = config;
            this.PluginLoader = pluginLoader;
            this._serviceLocator = serviceLocator;
        }

        /// <summary>
        /// The order is required: PopulatePluginInstances iterates AvailablePackages, which
        /// LoadAvailablePackages fills.
        /// </summary>
        public void Init(bool isDeveloper)
        {
            if (isDeveloper)
            {
                // Set in the process environment before any package function is created, so it is
                // already present when the loader builds the functions.
                Environment.SetEnvironmentVariable("EDGE_NODE_PARAMS", "--inspect");
            }
            this.LoadAvailablePackages();
            this.PopulatePluginInstances();
        }

        public String RootFolder
        {
            get
            {
                return _currentConfig.RootFolder;
            }
        }

        private void LoadAvailablePackages()
        {
            // A fresh map on each call, so folders of packages that are no longer returned do not
            // survive.
            _packageLocations = new Dictionary<string, string>();
            Dictionary<String, PluginPackageDTO> packages = this.PluginLoader.GetPluginPackages();
            if (packages != null)
            {
                // Dictionary.Add throws on a duplicate key, so two packages whose folders differ
                // only by letter case make this call fail.
                packages.Values.ForEach(package => _packageLocations.Add(package.Folder.ToLower(), package.Id));
            }
            this.AvailablePackages = packages;
        }

        /// <summary>
        /// Loads only enabled packages that have no function yet. Calling it again from
        /// EnablePlugin therefore leaves already loaded packages untouched.
        /// </summary>
        private void PopulatePluginInstances()
        {
            foreach (KeyValuePair<String, PluginPackageDTO> packageRow in AvailablePackages)
            {
                if (!_pluginFunctions.ContainsKey(packageRow.Key) && packageRow.Value.IsEnabled)
                {
                    try
                    {
                        // The function is stored before the handler is added. If AddHandlers
                        // throws, the entry stays while the package is disabled, and the next
                        // eviction pass removes it.
                        _pluginFunctions[packageRow.Key] = this.PluginLoader.GetMainFunction(packageRow.Value);
                        this.AddHandlers(packageRow.Value);
                    }
                    catch (Exception ex)
                    {
                        this._logger.Error($@"Could not load the plugin {packageRow.Value.Name}", ex);
                        // A package that fails to load is switched off, so menu, folder and tab
                        // queries skip it from then on.
                        packageRow.Value.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unloads every package that still has a function but whose flag is now false.
        /// </summary>
        private void EvictDisabledPluginInstances()
        {
            foreach (KeyValuePair<String, PluginPackageDTO> packageRow in AvailablePackages)
            {
                if (_pluginFunctions.ContainsKey(packageRow.Key) && !packageRow.Value.IsEnabled)
                {
                    try
                    {
                        // Unregistering first stops new command messages from reaching a package
                        // that is being removed.
                        this.RemoveHandlers(packageRow.Value);
                        // ExecuteJS lets "_evict" through for disabled packages. Async methods run
                        // synchronously up to their first incomplete await, so the function is
                        // read before the next lines remove it.
                        ExecuteJS(packageRow.Key, "_evict", new PluginJSFunctionParametersDTO()).RunAsyncNoAwait();
                        _pluginFunctions[packageRow.Key] = null;
                        _pluginFunctions.Remove(packageRow.Key);
                    }
                    catch (Exception ex)
                    {
                        // On failure the entry stays in _pluginFunctions and the package is marked
                        // disabled.
                        this._logger.Error($@"Could not unload the plugin {packageRow.Value.Name}", ex);
                        packageRow.Value.IsEnabled = false;
                    }
                }
            }
        }

        #region Menus Section

        #region Smart Folders Section

        private Dictionary<PluginSmartFolderSection, String> _sectionNames;

        /// <summary>
        /// Plugin smart folder sections
        /// </summary>
        private Dictionary<PluginSmartFolderSection, string> SectionNames
        {
            // Built once on first use. It names the group of each plugged-in folder, and
            // GetValueByKey reads it in reverse to sort groups.
            get
            {
                if (_sectionNames == null)
                {
                    _sectionNames = new Dictionary<PluginSmartFolderSection, string>
                    {
                        { PluginSmartFolderSection.Library, Constants.MY_LIBRARY },
                        { PluginSmartFolderSection.Resources, Constants.RESOURCES },
                        { PluginSmartFolderSection.Manage, Constants.MANAGE },
                        { PluginSmartFolderSection.Documents, Constants.DOCUMENTS },
                        { PluginSmartFolderSection.Other, Constants.OTHER },
                    };
                }
                return _sectionNames;
            }
        }

        /// <summary>
        /// Gets the corresponding key from the smart folder section dictionary
        /// </summary>
        /// <param name="value">Smart folder section group name</param>
        /// <returns>Corresponding smart folder section</returns>
        private PluginSmartFolderSection GetValueByKey(string value)
        {
            // Reverse lookup from group name to section. A name with no match gives a default
            // pair, so its key is the enum's default value.
            return SectionNames.FirstOrDefault(g => g.Value == value).Key;
        }

        /// <summary>
        /// Inserts smart folder in a specific group in collection.
        /// The location of the new smart folder differs according to the given index param
        /// and the number of items already included in relative group of collection.
        ///    1/When index is smaller than '0', the item is insert to the end of the group
        ///    2/When index is bigger than total number of items in relative group, the item is inserted to the end of the group
        /// </summary>
        /// <param name="smartFolders">Collection of smart folders</param>
        /// <param name="smartFolder">Smart folder to insert</param>
        /// <param name="index">Location of new smart folder</param>
        private void InsertFolderInLocation(List<WidgetCollectionDataItem<SmartFolder>> smartFolders,
           WidgetCollectionDataItem<SmartFolder> smartFolder, int index)
        {
            // Null collection or item leaves the list unchanged.
            if (smartFolders == null || smartFolder == null)
            {
                return;
            }

            // The index is relative to this group, so only items with the same group name are
            // counted.
            int itemsCountFrame = smartFolders.Count(f => f.GroupName == smartFolder.GroupName);

            // The item is appended to the end of the whole list. For example, with 3 items in the
            // group, an index of -1 or 5 both land after every item already in the list.
            if (index < 0 || index >= itemsCountFrame)
            {
                smartFolders.Add(smartFolder);
                return;
            }

            // Offset from the group's first item, which assumes the group is contiguous
            // (GetSmartFolders sorts by section first). For example, a group starting at position
            // 4 with index 1 inserts at position 5.
            var firstCounter = smartFolders.FindIndex(f => f.GroupName == smartFolder.GroupName);
            smartFolders.Insert(firstCounter + index, smartFolder);
        }
        #endregion

        /// <summary>
        /// Inserts property tab in collection.
        /// A property tab of the general section is inserted at the given index,
        /// or after the tabs of its group when the index is not smaller than their number.
        /// Property tabs of other sections are added to the end of the collection.
        /// </summary>
        /// <param name="propertyTabs">Collection of property tabs</param>
        /// <param name="propertyTab">Property tab to insert</param>
        /// <param name="location">Location of new property tab</param>
        private void InsertPropertyTabInLocation(List<WidgetCollectionDataItem<IPropertiesTabViewModel>> propertyTabs,
           WidgetCollectionDataItem<IPropertiesTabViewModel> propertyTab, PluginLocationDTO<PropertiesTabsSection> location)
        {
            // Null collection or item leaves the list unchanged.
            if (propertyTabs == null || propertyTab == null)
            {
                return;
            }

            int index = location.Index;
            if (location.Section == PropertiesTabsSection.General)
            {
                // Counts the tabs whose group name equals this tab's section name.
                int itemsCountFrame = propertyTabs.Count(f => f.GroupName == propertyTab.GroupName);

                // The index is a position in the whole list, not an offset into the group. For
                // example, with 3 general tabs, index 1 inserts at position 1 and index 7 inserts
                // at position 3. A negative index passes this test, and List.Insert throws on it.
                if (index < itemsCountFrame)
                {
                    propertyTabs.Insert(index, propertyTab);
                    return;
                }

                propertyTabs.Insert(itemsCountFrame, propertyTab);
                return;
            }

            // Tabs of any other section go to the end.
            propertyTabs.Add(propertyTab);
        }

        /// <summary>
        /// Get smart folders from plugins and add smart folder to corresponding lists.
        /// If the plugin instance has no base type, then a plugged in smart folder will be created, else a native smart folder will be created with native features and plugin features. 
        /// </summary>
        /// <param name="smartFolderData">Smart folder data</param>
        /// <param name="smartFolderCtrlViewModel">Smart folder controller view model</param>
        /// <returns>All smart folders in <seealso cref="WidgetCollectionDataItem{SmartFolder}"/></returns>
        public List<WidgetCollectionDataItem<SmartFolder>> GetSmartFolders(ISmartFolderData smartFolderData,
            ISmartFolderCtrlViewModel smartFolderCtrlViewModel)
        {
            // Copies so that inserting and replacing never change the caller's default lists. The
            // items themselves are shared.
            List<WidgetCollectionDataItem<SmartFolder>> smartFolders = new List<WidgetCollectionDataItem<SmartFolder>>(smartFolderData.DefaultBrowseObjects);
            // Separators are kept apart and appended last, so folders appended during insertion
            // land before them.
            List<WidgetCollectionDataItem<SmartFolder>> smartFolderSeparators = new List<WidgetCollectionDataItem<SmartFolder>>(smartFolderData.DefaultBrowseSeparators);

            /*Sorting Plugin smart folders sections to keep the predefine order in smart folder root template*/
            smartFolders.Sort((x, y) => GetValueByKey(x.GroupName).CompareTo(GetValueByKey(y.GroupName)));

            // A lazy query that is enumerated several times below (Any, IsEmpty, foreach), each
            // time rebuilding the contribution items. The Sort above is not stable, so items
            // within the same section may change their relative order.
            IEnumerable<PluginSmartFolderDTO> pluginFolders = GetSmartFolderDTOs();

            /*Adding separator needs to be done before getting smart folders just to show separator even if there is no native folders in it*/
            if (pluginFolders.Any(f => f.Location.Section == PluginSmartFolderSection.Other))
            {
                // A reserved separator in the Resources group is added when any plugin folder
                // targets the Other section.
                smartFolderSeparators.Add(new WidgetCollectionDataItem<SmartFolder>
                {
                    GroupName = Constants.RESOURCES,
                    DataItem = SmartFolder.Reserved
                });
            }

            if (!pluginFolders.IsEmpty())
            {
                // Returns the same list instance, changed in place.
                smartFolders = GetSmartFolderList(smartFolderCtrlViewModel, smartFolders, pluginFolders);
            }

            // Separators are added after all plugin folders are placed, so they end the returned
            // list.
            smartFolders.AddRange(smartFolderSeparators);

            return smartFolders;
        }

        /// <summary>
        /// Gets smart folders list
        /// </summary>
        /// <param name="smartFolderCtrlViewModel">Smart folder controller view model</param>
        /// <param name="smartFolders">Smart folders collection to be populated</param>
        /// <param name="pluginFolders">Plugin folders smart folders to be updated</param>
        /// <returns>Smart folders collection</returns>
        private List<WidgetCollectionDataItem<SmartFolder>> GetSmartFolderList(ISmartFolderCtrlViewModel
            smartFolderCtrlViewModel, List<WidgetCollectionDataItem<SmartFolder>> smartFolders, IEnumerable<PluginSmartFolderDTO> pluginFolders)
        {
            foreach (PluginSmartFolderDTO pluginFolderDTO in pluginFolders)
            {
                if (pluginFolderDTO != null)
                {
                    // No base type creates a new plugged-in folder. A base type replaces the
                    // matching native folder.
                    if (pluginFolderDTO.BaseType == null)
                    {
                        AddPluginSmartFolder(smartFolderCtrlViewModel, smartFolders, pluginFolderDTO);
                    }
                    else
                    {
                        AddNativeSmartFolderWithPluginFeatures(smartFolderCtrlViewModel, smartFolders, pluginFolderDTO);
                    }
                }
            }

            return smartFolders;
        }

        /// <summary>
        /// Adds smart folder as native smart folder with plugin features
        /// </summary>
        /// <param name="smartFolderCtrlViewModel">Smart folder controller view model</param>
        /// <param name="smartFolders">Smart folders collection</param>
        /// <param name="pluginFolderDTO">Plugin folder to be added</param>
        private void AddNativeSmartFolderWithPluginFeatures(ISmartFolderCtrlViewModel smartFolderCtrlViewModel,
            List<WidgetCollectionDataItem<SmartFolder>> smartFolders, PluginSmartFolderDTO pluginFolderDTO)
        {
            string baseType = pluginFolderDTO.BaseType;

            // Enum.TryParse is case-sensitive here and also accepts numeric strings. A name that
            // does not parse is logged and skipped.
            if (Enum.TryParse(baseType, out PluginSmartFolderType pluginBaseType))
            {
                try
                {
                    SmartFolder smartFolderType = PluginTypesHelper.GetSmartFolderFromPluginType(pluginBaseType);

                    // FindIndex gives -1 when no native folder of that type is in the list. The
                    // indexer then throws ArgumentOutOfRangeException, which the catch below logs.
                    int position = smartFolders.FindIndex(x => x.DataItem == smartFolderType);
                    WidgetCollectionDataItem<SmartFolder> item = smartFolders[position];

                    PluginSmartFolder pluginSmartFolder = new PluginSmartFolder(pluginFolderDTO, smartFolderCtrlViewModel);

                    // Replaces the native entry at the same position, keeping its group and folder
                    // type while adding the plugin's folder info.
                    PluginSmartFolderWidgetCollectionDataItem newitem = new PluginSmartFolderWidgetCollectionDataItem(
                        SmartFolder.PluginContent)
                    {
                        GroupName = item.GroupName,
                        DataItem = smartFolderType,
                        SmartFolderInfo = pluginSmartFolder
                    };

                    smartFolders[position] = newitem;
                }
                catch (Exception ex)
                {
                    _logger.Error($@"Base Type {baseType} has error creating a smart folder and will be ignored. " + ex);
                }
            }
            else
            {
                _logger.Error($@"Base Type {baseType} doesn't match Plug in Smart Folder Type and will be ignored.");
            }
        }

        /// <summary>
        /// Adds smart folder as plugged in smart folder in the group of its section
        /// </summary>
        /// <param name="smartFolderCtrlViewModel">Smart folder controller view model</param>
        /// <param name="smartFolders">Smart folders collection</param>
        /// <param name="pluginFolderDTO">Plugin folder to be added</param>
        private void AddPluginSmartFolder(ISmartFolderCtrlViewModel smartFolderCtrlViewModel,
            List<WidgetCollectionDataItem<SmartFolder>> smartFolders, PluginSmartFolderDTO pluginFolderDTO)
        {
            if (SectionNames.TryGetValue(pluginFolderDTO.Location.Section, out string sectionName))
            {
                // Falls back from the explicit name to a localized string looked up by package id
                // plus key (package "p1" with key "k" looks up "p1k"), then to the raw key. The
                // chosen name is written back onto the DTO.
                pluginFolderDTO.DisplayName = pluginFolderDTO.DisplayName ?? _localizedConstantsService.GetLocalizedDescription($"{pluginFolderDTO.PackageId}{pluginFolderDTO.Key}") ?? pluginFolderDTO.Key;
                // Captured for later command execution. It is set only when a plugged-in folder is
                // added, so commands before that receive a null controller.
                this.SmartFolderCtrlViewModel = smartFolderCtrlViewModel;

                PluginSmartFolder pluginSmartFolder = new PluginSmartFolder(pluginFolderDTO, smartFolderCtrlViewModel);

                PluginSmartFolderWidgetCollectionDataItem newitem = new PluginSmartFolderWidgetCollectionDataItem(
                    SmartFolder.PluginContent)
                {
                    GroupName = sectionName,
                    DataItem = SmartFolder.PluginContent,
                    SmartFolderInfo = pluginSmartFolder
                };

                // Placed within its section group at the requested index, or appended when the
                // index is out of range.
                InsertFolderInLocation(smartFolders, newitem, pluginFolderDTO.Location.Index);
                return;
            }

            // A section missing from SectionNames is logged, and the folder is dropped.
            _logger.Error($@"Section {pluginFolderDTO.Location.Section} doesn't exist, Smart Folder {pluginFolderDTO.Key} will be ignored");
        }

        private ISmartFolderCtrlViewModel SmartFolderCtrlViewModel { get; set; }


        /// <summary>
        /// Runs for each command message of a loaded package. Any failure, including an unknown
        /// plugin id in AvailablePackages, reaches ExecuteError instead of the caller.
        /// </summary>
        private async Task ExecuteCommand(PluginCommandExecutionMessage msg)
        {
            try
            {
                dynamic callResponse = await ExecuteJS(msg.PluginId, msg.JSFunctionParameters(this.SmartFolderCtrlViewModel));
                // The response carries the config root folder and the package folder, besides the
                // raw script result.
                PluginCommandExecutionResponse response = new PluginCommandExecutionResponse(callResponse, msg, _currentConfig.RootFolder, AvailablePackages[msg.PluginId].Folder);
                msg.ExecuteCallback(response);
            }
            catch (Exception ex)
            {
                _logger.Error($@"Could not execute command {msg.Command} of the plugin {msg.PluginId}", ex);
                msg.ExecuteError(ex);
            }
        }

        /// <summary>
        /// Writes the command name into the DTO that is passed in, creating an empty one for null.
        /// </summary>
        private async Task<object> ExecuteJS(string pluginId, string command, PluginJSFunctionParametersDTO jsParams)
        {
            if (jsParams == null)
            {
                jsParams = new PluginJSFunctionParametersDTO();
            }
            jsParams.Command = command;
            return await ExecuteJS(pluginId, jsParams);
        }

        private async Task<object> ExecuteJS(string pluginId, PluginJSFunctionParametersDTO jsParams)
        {
            // The indexer throws KeyNotFoundException when the package has no loaded function.
            // Callers such as ExecuteCommand catch it.
            Func<Object, Task<Object>> jsFunction = this._pluginFunctions[pluginId];
            PluginPackageDTO package = this.AvailablePackages[pluginId];
            object callResponse = null;

            // A null function or a disabled package makes this return null without calling the
            // script, except for the _evict command sent to a package being disabled.
            if (jsFunction != null && package != null && (package.IsEnabled || jsParams.Command == "_evict"))
            {
                try
                {
                    // Package data is added to the parameters before serialization, so the script
                    // receives it inside the JSON string.
                    jsParams.PopulatePluginParameters(package);
                    var jsonParameter = JsonConvert.SerializeObject(jsParams);

                    callResponse = (await jsFunction(jsonParameter));
                    _logger.Debug($@"Executed command {jsParams.Command} for plugin {pluginId}");
                }
                catch (Exception ex)
                {
                    _logger.Error($@"Could not execute command {jsParams.Command} for plugin {pluginId}", ex);
                    // Rethrown after logging, so ExecuteCommand can report the failure through the
                    // message.
                    throw;
                }
            }

            return callResponse;
        }

        private void AddHandlers(PluginPackageDTO package)
        {
            // Removing first means repeated loads of a package never leave two handlers for the
            // same token.
            this.RemoveHandlers(package);

            // The package id is the token, so only messages sent with that token reach this
            // package. The async lambda is not awaited by the messenger, and errors are handled
            // inside ExecuteCommand.
            this.MessengerInstance.Register<PluginCommandExecutionMessage>(this, package.Id, async msg =>
            {
                await this.ExecuteCommand(msg);
            });
        }

        private void RemoveHandlers(PluginPackageDTO package)
        {
            this.MessengerInstance.Unregister<PluginCommandExecutionMessage>(this, package.Id);
        }

        public List<PluginStringEntryDTO> ExtractStringResources(PluginPackageDTO package, CultureInfo localeCulture)
        {
            return this.PluginLoader.GetStringResources(package, localeCulture);
        }

        #region Menus Section

        /// <summary>
        /// Flattens the menu items of enabled packages. A package without menus adds nothing, and a
        /// null package map yields an empty list.
        /// </summary>
        public IEnumerable<PluginMenuItemDTO> GetMenuData()
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Menus?.GetPluginMenus(p.Value) ?? new List<PluginMenuItemDTO>()).SelectMany(m => m) ?? new List<PluginMenuItemDTO>();
        }

        public PluginMenuItemDTO GetMenuItemDTO(string packageId, string menuKey)
        {
            if (String.IsNullOrWhiteSpace(packageId))
            {
                return null;
            }
            if (String.IsNullOrWhiteSpace(menuKey))
            {
                return null;
            }

            // FirstOrDefault on a dictionary returns a default pair when nothing matches, whose
            // Value is null, so the chain below ends in null.
            var packagePair = this.AvailablePackages?.FirstOrDefault(p => p.Value.Id == packageId && p.Value.IsEnabled);

            var pluginPackageDto = packagePair?.Value;

            var pluginContributionsDto = pluginPackageDto?.Contributions;

            // Looks only in the Items of an enabled package with the given id.
            return pluginContributionsDto?.Menus.Items.FirstOrDefault(i => i.Key == menuKey);
        }

        public PluginWindowConfigurationDTO GetWindowInfoDTO(string packageId, string menuWindowKey)
        {
            if (String.IsNullOrWhiteSpace(packageId))
            {
                return null;
            }
            if (String.IsNullOrWhiteSpace(menuWindowKey))
            {
                return null;
            }

            var packagePair = this.AvailablePackages?.FirstOrDefault(p => p.Value.Id == packageId && p.Value.IsEnabled);

            var pluginPackageDto = packagePair?.Value;

            // Returns null when the package is missing or disabled, or the key is not found.
            var pluginWindows = pluginPackageDto?.Contributions.Windows;

            return pluginWindows?.FirstOrDefault(w => w.Key == menuWindowKey);
        }

        /// <summary>
        /// Same flattening over enabled packages, using their top menu sub-items.
        /// </summary>
        public IEnumerable<IPluginMenuItem> GetTopMenuDTOs()
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Menus?.GetPluginTopMenuSubItems(p.Value) ?? new List<PluginMainMenuItemDTO>()).SelectMany(m => m) ?? new List<PluginMainMenuItemDTO>();
        }

        /// <summary>
        /// Top menu categories of all enabled packages, flattened.
        /// </summary>
        public IEnumerable<PluginMenuCategoryDTO> GetTopMenuCategoryDTOs()
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Menus?.GetPluginTopMenuCategoryDTOs(p.Value) ?? new List<PluginMenuCategoryDTO>()).SelectMany(c => c) ?? new List<PluginMenuCategoryDTO>();
        }

        /// <summary>
        /// Items under the top menu categories of all enabled packages, flattened.
        /// </summary>
        public IEnumerable<PluginMenuItemDTO> GetTopMenuCategoryItems()
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Menus?.GetPluginMenuCategoryItems(p.Value) ?? new List<PluginMenuItemDTO>()).SelectMany(i => i) ?? new List<PluginMenuItemDTO>();
        }

        #region Window Section

        /// <summary>
        /// Only windows whose key equals windowInfoKey contribute, through
        /// GetPluginWindowTopMenuSubItems.
        /// </summary>
        public IEnumerable<IPluginMenuItem> GetWindowTopMenuDTOs(string windowInfoKey)
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => GetPluginWindowTopMenuSubItems(p.Value, windowInfoKey) ?? new List<PluginMainMenuItemDTO>()).SelectMany(m => m) ?? new List<PluginMainMenuItemDTO>();
        }

        /// <summary>
        /// Menu categories of the matching window in each enabled package.
        /// </summary>
        public IEnumerable<PluginMenuCategoryDTO> GetWindowMenuCategoryDTOs(string windowInfoKey)
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => GetPluginWindowMenuCategoryDTO(p.Value, windowInfoKey) ?? new List<PluginMenuCategoryDTO>()).SelectMany(c => c) ?? new List<PluginMenuCategoryDTO>();
        }

        #endregion Window Section

        /// <summary>
        /// Context menu items of all enabled packages, flattened.
        /// </summary>
        public IEnumerable<IPluginMenuItem> GetContextMenuDTOs()
        {
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Menus?.GetPluginContextMenuItems(p.Value) ?? new List<PluginContextMenuItemDTO>()).SelectMany(m => m) ?? new List<PluginContextMenuItemDTO>();
        }

        #endregion Menus Section

        #region Editors Section

        public IEnumerable<PluginObjectEditorDTO> GetObjectEditorDTOs()
        {
            // GetPluginObjectEditors returns null for packages without editors, which is replaced
            // by an empty list here.
            return this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => GetPluginObjectEditors(p.Value) ?? new List<PluginObjectEditorDTO>()).SelectMany(m => m) ?? new List<PluginObjectEditorDTO>();
        }

        #endregion Editors Section

        #region Smart Folder Section

        /// <summary>
        /// Gets smart folder contributions using the 'GetSmartFolderItems' extension method in "PluginSmartFoldersDTOExtensions"
        /// </summary>
        /// <returns>All plugin smart folders in <seealso cref="PluginSmartFolderDTO"/></returns>
        public IEnumerable<PluginSmartFolderDTO> GetSmartFolderDTOs()
        {
            // Lazy query over enabled packages. A null package map leaves folderDTOs null.
            IEnumerable<PluginSmartFolderDTO> folderDTOs = this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.SmartFolders?.GetSmartFolderItems(p.Value) ?? new List<PluginSmartFolderDTO>()).SelectMany(s => s);

            // An empty result is replaced by a concrete empty list.
            if (folderDTOs.IsEmpty())
            {
                folderDTOs = new List<PluginSmartFolderDTO>();
            }

            return folderDTOs;
        }

        #endregion Smart Folder Section

        #region Property Tabs Section

        /// <summary>
        /// Get properties tabs from plugins and add properties tabs to relevant collection.
        /// </summary>
        /// <param name="defaultPropertiesTabs">Native properties tabs list for a certain client</param>
        /// <returns>All Properties tabs in <seealso cref="WidgetCollectionDataItem{IPropertiesTabViewModel}"/></returns>
        public List<WidgetCollectionDataItem<IPropertiesTabViewModel>> GetPropertiesTabs(List<WidgetCollectionDataItem<
            IPropertiesTabViewModel>> defaultPropertiesTabs, ClientObjectType clientObjectType, String parentWindowId)
        {
            defaultPropertiesTabs.EnsureObjectNotNull(nameof(defaultPropertiesTabs));

            // A copy of the native tabs, so the caller's list is not changed.
            List<WidgetCollectionDataItem<IPropertiesTabViewModel>> propertyTabs = new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>(defaultPropertiesTabs);
            // Already filtered by object type and sorted by index, so tabs are inserted in rising
            // index order. For example, indices 2 and 0 insert index 0 first.
            IEnumerable<PluginPropertyTabDTO> pluginPropertyTabs = GetPropertiesTabsDTOs(clientObjectType);

            if (!pluginPropertyTabs.IsEmpty())
            {
                foreach (PluginPropertyTabDTO tabDTO in pluginPropertyTabs)
                {
                    if (tabDTO != null)
                    {
                        // Same fallback as smart folders: explicit name, localized package id plus
                        // key, then the key.
                        tabDTO.DisplayName = tabDTO.DisplayName ?? _localizedConstantsService.GetLocalizedDescription($"{tabDTO.PackageId}{tabDTO.Key}") ?? tabDTO.Key;
                        PluginPropertiesTabViewModel pluginPropertiesTab = new PluginPropertiesTabViewModel(
                            tabDTO, this._serviceLocator)
                        {
                            WindowId = parentWindowId
                        };
                        WidgetCollectionDataItem<IPropertiesTabViewModel> item = new WidgetCollectionDataItem<IPropertiesTabViewModel>
                        {
                            GroupName = tabDTO.Location.Section.ToString(),
                            DataItem = pluginPropertiesTab
                        };

                        InsertPropertyTabInLocation(propertyTabs, item, tabDTO.Location);
                    }
                }
            }

            return propertyTabs;
        }

        /// <summary>
        /// Gets properties tabs contributions using the 'GetPropertiesItems' extension method in "PluginPropertiesDTOExtensions"
        /// </summary>
        /// <param name="clientType">Client object type</param>
        /// <returns>All plugin properties tabs in <seealso cref="PluginPropertyTabDTO"/></returns>
        private IEnumerable<PluginPropertyTabDTO> GetPropertiesTabsDTOs(ClientObjectType clientType)
        {
            // Property tab items of enabled packages. This is null when the package map is null.
            var pluginPropertiesTabDTOs = this.AvailablePackages?.Where(p => p.Value.IsEnabled).Select(p => p.Value.Contributions?.Properties?.GetPropertiesItems(p.Value) ?? new List<PluginPropertyTabDTO>()).SelectMany(s => s);

            // A tab with no ObjectTypes applies to every client type. Otherwise the mapped plugin
            // type must be in its list. OrderBy keeps equal indices in source order.
            pluginPropertiesTabDTOs = (pluginPropertiesTabDTOs ?? new List<PluginPropertyTabDTO>()).Where(t =>
            {
                PluginObjectType type = PluginTypesHelper.GetPluginObjectType(clientType);
                return
                    (t.ObjectTypes == null || t.ObjectTypes.Contains(type));
            }).OrderBy(m => m.Location.Index);

            return pluginPropertiesTabDTOs;
        }

        #endregion Property Tabs Section

        private List<PluginMainMenuItemDTO> GetPluginWindowTopMenuSubItems(PluginPackageDTO pluginPackageDTO, string windowInfoKey)
        {
            List<PluginMainMenuItemDTO> mainList = new List<PluginMainMenuItemDTO>();

            // Only the first window whose key matches is used.
            var pluginWindowConfigurationDTO = pluginPackageDTO?.Contributions?.Windows?.FirstOrDefault(w => w.Key == windowInfoKey);

            if (pluginWindowConfigurationDTO != null)
            {
                var pluginMainMenus = pluginWindowConfigurationDTO.MenuItems;

                if (!pluginMainMenus.IsEmpty())
                {
                    /*Add package id to MenuItems*/
                    pluginMainMenus.ForEach(m => m.PackageId = pluginPackageDTO.Id);
                    mainList.AddRange(pluginMainMenus);
                }
            }

            // Distinct relies on the DTO type's equality.
            return mainList.Distinct().ToList();
        }

        private List<PluginMenuCategoryDTO> GetPluginWindowMenuCategoryDTO(PluginPackageDTO pluginPackageDTO, string windowInfoKey)
        {
            List<PluginMenuCategoryDTO> mainList = new List<PluginMenuCategoryDTO>();

            var pluginWindowConfigurationDTO = pluginPackageDTO?.Contributions?.Windows?.FirstOrDefault(w => w.Key == windowInfoKey);

            if (pluginWindowConfigurationDTO != null)
            {
                var pluginMenusCategories = pluginWindowConfigurationDTO.MenuCategories;

                if (!pluginMenusCategories.IsEmpty())
                {
                    /*Add package id to MenuCategories*/
                    pluginMenusCategories.ForEach(m => m.PackageId = pluginPackageDTO.Id);
                    mainList.AddRange(pluginMenusCategories);
                }
            }

            return mainList.Distinct().ToList();
        }

        private List<PluginObjectEditorDTO> GetPluginObjectEditors(PluginPackageDTO pluginPackageDto)
        {
            // Null when the package has no editors. Callers substitute an empty list.
            var editorDTOs = pluginPackageDto?.Contributions?.ObjectEditors;

            /*Add package id to editorDTOs*/
            editorDTOs?.ForEach(o => o.PackageId = pluginPackageDto.Id);

            return editorDTOs;
        }
        #endregion Menus Section

        #region Plugin State Section

        public string GetPackageName(string packageKey)
        {
            // Null for an unknown key or a null entry.
            if (this.AvailablePackages.ContainsKey(packageKey) && this.AvailablePackages[packageKey] != null)
            {
                return this.AvailablePackages[packageKey].Name;
            }
            return null;
        }

        public bool IsEnabled(string key)
        {
            if (this.AvailablePackages.ContainsKey(key))
            {
                // Unknown keys and null entries count as disabled.
                return this.AvailablePackages[key]?.IsEnabled ?? false;
            }
            return false;
        }

        public void EnablePlugin(string key, bool enabled)
        {
            if (this.AvailablePackages.ContainsKey(key) && this.AvailablePackages[key] != null)
            {
                PluginPackageDTO package = this.AvailablePackages[key];
                // Setting the current state again does nothing, so no load or unload pass runs.
                if (package.IsEnabled != enabled)
                {
                    package.IsEnabled = enabled;
                    // The flag is set before the pass runs because both passes choose packages by
                    // it. A load that fails inside PopulatePluginInstances sets the flag back to
                    // false.
                    if (enabled == false)
                    {
                        this.EvictDisabledPluginInstances();
                    }
                    else
                    {
                        this.PopulatePluginInstances();
                    }
                }
            }
        }

        #endregion Plugin State Section

        /// <summary>
        /// Finds the plugin package dto using the folder name from the package
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns>Package referenced to the folder</returns>
        public PluginPackageDTO FindPluginByFolderName(string folderName)
        {
            // Matching ignores letter case, so "MyPlugin" finds a package stored under folder
            // "myplugin".
            string key = folderName.ToLower();
            // Before Init the map is null, which counts as not found.
            if (this._packageLocations?.ContainsKey(key) ?? false)
            {
                return this.AvailablePackages[this._packageLocations[key]];
            }

            // A folder that is not found is logged, and the method returns null.
            this._logger.Error($@"Could not find the plugin in folder '{folderName}'");
            return null;
        }
    }
}
