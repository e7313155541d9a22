/*
 * Backs the project properties dialog for a local or REST project. Setting RestProject starts a
 * background fill of description, location, full object info and data engine versions, while the
 * cache, quota and role tabs read their own data through the project and user-group services.
 * Edits pass through setters that validate the whole view model, set a per-section flag and
 * requery the Apply command. ApplyChangesExecute starts the cache, data engine and quota saves
 * together and succeeds only if all three report success. A user search feeds picks into the
 * per-user quota list, and Dispose releases the cancellation helper behind that search.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using FluentValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using ServiceLocator = CommonServiceLocator.ServiceLocator;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Interfaces;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest.PropertySets;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Widgets;
using Workstation.Model.Domain.Local;
using Workstation.Model.DTO.UserManagement;
using Workstation.Utils;

namespace Workstation.ViewModel.PropertiesViewModels
{
    /// <summary>
    /// View model for the project properties dialog. Each tab (cache, dataset quota, application
    /// access) loads lazily the first time it is selected, and again after Refresh. Apply saves only
    /// the sections whose changed flag is set.
    /// </summary>
    public class ProjectPropertiesViewModel : PropertiesViewModelBase<ProjectPropertiesViewModel>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Tab list from IPropertiesTabData; used as is for local projects, or handed to
        /// LoadPluginTabs for REST ones.
        /// </summary>
        private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs = null;

        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        private readonly CancellationTokenHelper _cancellationTokenHelper;
        /// <summary>
        /// Server values from the last cache-tab load; edits live in the separate cache fields, and
        /// Apply sends a new object built from those.
        /// </summary>
        private RestCacheGoverningSetting _originalCacheSetting = null;
        /// <summary>
        /// Guard for the cache tab; it is set after the first load attempt, even one that failed,
        /// and cleared only by Reload.
        /// </summary>
        private bool _isCacheGoverningSettingsLoaded = false;
        private FullObjectInfo<ProjectDTO> _fullRestObjectInfo;
        private RestProject _restProject = null;
        private LocalProject _localProject = null;
        private bool _isApplicationAccessInfoLoaded = false;
        private ListCollectionView _userRoleAccessBrowsingObjects;
        private bool _canConfigureCacheSettings;
        private bool _isCacheEnabled;
        private string _documentCacheMaxMemory;
        private string _reportCacheMaxMemory;
        private bool _isLibraryCacheSettingAvailable;
        private bool _isBookmarkCacheEnabled;
        private bool _isSubscriptionCacheEnabled;

        private bool _isQuotaLoaded = false;
        private string _projectDataQuota;
        /// <summary>
        /// Per-user quotas as read from the server, kept apart from UsersQuotaList and passed with
        /// it to SaveUsersQuotaSetting.
        /// </summary>
        private List<UserQuotaDTO> _hasBeenAddedUsers = new List<UserQuotaDTO>();
        private ObservableCollection<UserQuotaDataItem> _usersQuotaList = new ObservableCollection<UserQuotaDataItem>();
        private string _selectedOption;

        /// <summary>
        /// Text of the version entry tagged as current, suffix included; the version counts as
        /// changed whenever the selection differs from this string.
        /// </summary>
        private string _originalDataEngineVersion;
        private string _dataEngineVersionTooltip;
        private bool _canChangeDataEngineVersion = true;
        private string _selectedDataEngineVersion;
        private List<string> _dataEngineVersions;
        private bool _isSearching;

        private string _searchKeyWords = string.Empty;
        private ObservableCollection<EVRELORObjectDTO> _searchResultUsers;
        private EVRELORObjectDTO _selectedUser;
        private bool _isFocused;

        private RelayCommand _cleanKeyWordsCommand;
        private RelayCommand _focusCommand;
        private RelayCommand _lostFocusCommand;
        private RelayCommand<UserQuotaDataItem> _removeFromSelectedListCommand;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores services and builds helpers; nothing is fetched until a REST project is
        /// assigned. The validator goes into the base field that Validate(this) uses.
        /// </summary>
        public ProjectPropertiesViewModel(IAPIDataServiceActions apiDataServiceActions, IProjectPropertiesService projectPropertiesService,
            IMessenger messenger, AbstractValidator<ProjectPropertiesViewModel> validator, 
            ILocalizedConstantsService localizedConstantsService, IRestEnvironmentPAManageService paManageService, 
            IPluginManager pluginManager, IPropertiesTabData propertiesTabData, IAPIUserGroupsServiceLookups apiUserGroupsServiceLoopups)
            : base(messenger, pluginManager, localizedConstantsService)
        {
            _apiDataServiceActions = apiDataServiceActions;
            _projectPropertiesService = projectPropertiesService;
            _validator = validator;
            _defaultTabs = propertiesTabData.ProjectPropertiesTabs;
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLoopups;
            _cancellationTokenHelper = new CancellationTokenHelper();
            PlatformAnalyticsDossierViewModel = new PlatformAnalyticsDossierViewModel(paManageService);
        }
        #endregion

        #region Public members

        /// <summary>
        /// Call after RestProject or LocalProject is set, because it branches on RestProject: a
        /// REST project passes the default tabs and its environment to LoadPluginTabs, anything
        /// else gets the default tabs only.
        /// </summary>
        public void Initialize()
        {
            if (RestProject != null)
            {
                var environmentDTO = RestProject.EnvironmentDTO;
                LoadPluginTabs(_defaultTabs, environmentDTO, RestProject, WindowId);
            }
            else
            {
                PropertiesTabs = _defaultTabs;
            }
        }

        public FullObjectInfo<ProjectDTO> FullObjectInfo
        {
            get { return _fullRestObjectInfo; }
            set
            {
                _fullRestObjectInfo = value;
                RaisePropertyChanged(() => FullObjectInfo);
                // ACLGroup is derived from FullObjectInfo, so it is raised together with it.
                RaisePropertyChanged(() => ACLGroup);
            }
        }

        public AccessControlGroup ACLGroup
        {
            get
            {
                // Falls back to Custom while no full object info exists, such as before
                // LoadExtraInformation completes or after it failed.
                return FullObjectInfo?.Instance?.ACG ?? AccessControlGroup.Custom;
            }
        }

        public override IWorkstationObject SourceObject
        {
            get { return base.SourceObject;}
            protected set
            {
                base.SourceObject = value;
                // Only REST projects trigger the background fill; a LocalProject sets the source
                // object without loading additional info.
                if (value is RestProject)
                {
                    // Fire-and-forget: the setter returns before the fill ends, so properties
                    // appear as each awaited call completes.
                    FillAdditionalInfo(value as RestProject).RunAsyncNoAwait();
                }
            }  
        }

        public RestProject RestProject
        {
            get { return _restProject; }
            set
            {
                _restProject = value;
                // Assigning SourceObject here is what starts FillAdditionalInfo for the project.
                SourceObject = _restProject;
                RaisePropertyChanged(() => RestProject);
            }
        }

        public LocalProject LocalProject
        {
            get { return _localProject; }
            set
            {
                _localProject = value;
                SourceObject = _localProject;
            }
        }

        public bool IsApplicationAccessInfoLoaded
        {
            get { return _isApplicationAccessInfoLoaded; }
            set
            {
                if (_isApplicationAccessInfoLoaded == value)
                {
                    return;
                }

                _isApplicationAccessInfoLoaded = value;
                RaisePropertyChanged(() => IsApplicationAccessInfoLoaded);
            }
        }

        public ListCollectionView UserRoleAccessBrowsingObjects
        {
            get
            {
                if (_userRoleAccessBrowsingObjects == null)
                {
                    _userRoleAccessBrowsingObjects = new ListCollectionView(new List<UserRoleAccessDataItem>());
                    // Sorted by object type first, then by name within each type.
                    _userRoleAccessBrowsingObjects.SortDescriptions.Add(new SortDescription("WorkstationObjectType", ListSortDirection.Ascending));
                    _userRoleAccessBrowsingObjects.SortDescriptions.Add(new SortDescription("Name",ListSortDirection.Ascending));
                }
                
                return _userRoleAccessBrowsingObjects;
            }
        }

        public bool CanConfigureCacheSettings
        {
            get { return _canConfigureCacheSettings; }
            set
            {
                if (_canConfigureCacheSettings == value)
                {
                    return;
                }

                _canConfigureCacheSettings = value;
                RaisePropertyChanged(() => CanConfigureCacheSettings);
            }
        }

        public bool IsCacheEnabled
        {
            get { return _isCacheEnabled; }
            set
            {
                if (_isCacheEnabled == value)
                {
                    return;
                }

                _isCacheEnabled = value;
                RaiseCacheGoverningChanged();
            }
        }

        public string DocumentCacheMaxMemory
        {
            get { return _documentCacheMaxMemory; }
            set
            {
                if (_documentCacheMaxMemory == value)
                {
                    return;
                }

                _documentCacheMaxMemory = value;
                RaiseCacheGoverningChanged();
            }
        }

        public string ReportCacheMaxMemory
        {
            get { return _reportCacheMaxMemory; }
            set
            {
                if (_reportCacheMaxMemory == value)
                {
                    return;
                }

                _reportCacheMaxMemory = value;
                RaiseCacheGoverningChanged();
            }
        }

        /// <summary>
        /// Notifies only: unlike the other cache fields it neither validates nor sets the changed
        /// flag, although its value is still sent on Apply.
        /// </summary>
        public bool IsLibraryCacheSettingAvailable
        {
            get { return _isLibraryCacheSettingAvailable; }
            set
            {
                _isLibraryCacheSettingAvailable = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBookmarkCacheEnabled
        {
            get { return _isBookmarkCacheEnabled; }
            set
            {
                if (_isBookmarkCacheEnabled == value)
                {
                    return;
                }

                _isBookmarkCacheEnabled = value;
                RaiseCacheGoverningChanged();
            }
        }

        public bool IsSubscriptionCacheEnabled
        {
            get { return _isSubscriptionCacheEnabled; }
            set
            {
                if (_isSubscriptionCacheEnabled == value)
                {
                    return;
                }

                _isSubscriptionCacheEnabled = value;
                RaiseCacheGoverningChanged();
            }
        }

        public bool IsQuotaLoaded
        {
            get { return _isQuotaLoaded; }
            set
            {
                _isQuotaLoaded = value;
                RaisePropertyChanged();
            }
        }

        public string ProjectDataQuota
        {
            get { return _projectDataQuota; }
            set
            {
                // Assigning the same text again is not counted as a change.
                if (_projectDataQuota == value)
                {
                    return;
                }

                _projectDataQuota = value;
                RaiseQuotaChanged();

                // Any change of the quota text clears the preset selection and notifies the view
                // of it.
                _selectedOption = null;
                RaisePropertyChanged(() => SelectedOption);
            }
        }

        public List<UserQuotaDTO> HasBeenAddedUsers
        {
            get { return _hasBeenAddedUsers; }
            set { _hasBeenAddedUsers = value; }
        }

        public ObservableCollection<UserQuotaDataItem> UsersQuotaList
        {
            get { return _usersQuotaList; }
            set { _usersQuotaList = value; }
        }

        public string SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                _selectedOption = value;

                // Picking a preset copies its text into ProjectDataQuota, which validates and
                // marks the quota section changed.
                ProjectDataQuota = _selectedOption;
                RaisePropertyChanged(() => SelectedOption);
            }
        }

        public List<string> DefaultOptions
        {
            get
            {
                // Built anew on each read from the localized unlimited and default-quota texts.
                return new List<string>
                {
                    _localizedConstantsService.Unlimited,
                    _localizedConstantsService.DefaultQuota
                };
            }
        }
        #endregion

        #region Additional Information

        /// <summary>
        /// Fills the general tab for a REST project in a fixed order. Full object info comes first,
        /// then data engine versions, then the analytics view model, and last Version and the cache
        /// permission. A null project is only logged.
        /// </summary>
        private async Task FillAdditionalInfo(RestProject sourceObject)
        {
            if (sourceObject == null)
            {
                _logger.Error("Failed to fill additional info for rest project because it's null");
                return;
            }

            var projectDTO = sourceObject.ProjectDTO;
            Description = projectDTO.Description;
            Location = StringUtils.GetAppendedObjectLocation(sourceObject.Paths.Select(p => p.Name).ToList());
            // Blanked while the remote calls run; Version is filled again at the end.
            Abbreviation = string.Empty;
            Version = string.Empty;
            
            // Must run before LoadDataEngineVersions and before Version is read, since on success
            // it replaces sourceObject.ProjectDTO with the full instance.
            await LoadExtraInformation(sourceObject, projectDTO);
            await LoadDataEngineVersions(sourceObject);

            PlatformAnalyticsDossierViewModel.Initialize(sourceObject);

            Version = sourceObject.ProjectDTO.Version;
            // Cache configuration is enabled only when the project allows ConfigureGoverning.
            CanConfigureCacheSettings = sourceObject.CanPerformAction(PermissibleActions.ConfigureGoverning);
        }

        private async Task LoadExtraInformation(RestProject sourceObject, ProjectDTO projectDTO)
        {
            try
            {
                // On failure FullObjectInfo keeps its previous value and the project keeps its
                // original DTO; the catch shows a popup naming the object.
                FullObjectInfo = await _apiDataServiceActions.GetExtraInformation<ProjectDTO>(sourceObject.EnvironmentDTO, projectDTO, Id, 32);
                sourceObject.ProjectDTO = FullObjectInfo.Instance;
            }
            catch (Exception ex)
            {
                var message = string.Format(_localizedConstantsService.FAILED_GET_FULL_OBJECT, Name);
                MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
            }
        }

        public PlatformAnalyticsDossierViewModel PlatformAnalyticsDossierViewModel { get; }

        #endregion

       protected override async Task LoadExtraProperties(TabControlSelection selectedTab)
        {
            // Each branch needs a REST project and its tab's loaded flag unset; other tabs, and
            // local projects, do nothing here.
            if (selectedTab == TabControlSelection.CacheManagementTab && SourceObject is RestProject && !_isCacheGoverningSettingsLoaded)
            {
                await LoadCacheGoverningSettings(SourceObject as RestProject).RunModal(WindowId, MessengerInstance);

                // The load assigns through the setters, which set the changed flag; resetting it
                // keeps freshly loaded values from enabling Apply.
                _IsCacheGoverningSettingsChanged = false;
                ApplyChangesCommand.RaiseCanExecuteChanged();

                // The tab loads only once until Refresh. Switching back to it keeps the user's
                // unsaved edits and does not fetch again.
                _isCacheGoverningSettingsLoaded = true;
            }
            else if (selectedTab == TabControlSelection.DatasetStorageQuotaTab && SourceObject is RestProject && !_isQuotaLoaded)
            {
                await LoadQuotaSettings(SourceObject as RestProject).RunModal(WindowId, MessengerInstance);

                // Same reset as for the cache tab: loaded server values are not user edits.
                _IsQuotaSettingsChanged = false;
                ApplyChangesCommand.RaiseCanExecuteChanged();

                // Written to the field, so no change notification is raised for IsQuotaLoaded
                // here.
                _isQuotaLoaded = true;
            }
            else if (selectedTab == TabControlSelection.ApplicationAccessAndRolesTab && SourceObject is RestProject && !IsApplicationAccessInfoLoaded)
            {
                await LoadUserRoleAccessInfos(SourceObject as RestProject).RunModal(WindowId, MessengerInstance);

                // Written through the property so the view is told that the roles list is ready.
                IsApplicationAccessInfoLoaded = true;
            } 
        }

        protected override void Reload()
        {
            // The tabs load again when next shown, the one on view at once, as on opening.
            _isCacheGoverningSettingsLoaded = _isQuotaLoaded = IsApplicationAccessInfoLoaded = false;
            base.Reload();
            if (SelectedTab != null)
                LoadExtraProperties(SelectedTab.DataItem.TabType).RunAsyncNoAwait();
        }

        #region Cache Governing
        /// <summary>
        /// Reads the cache setting once and copies it into the editable fields. If the fetch
        /// throws, an error is shown and the fields keep their previous values, while
        /// LoadExtraProperties still marks the tab loaded.
        /// </summary>
        private async Task LoadCacheGoverningSettings(RestProject sourceObject)
        {
            if (sourceObject == null)
            {
                _logger.Error($"Failed to load cache governing settings for rest project because it's null");
                return;
            }

            try
            {
                var environmentDTO = sourceObject.EnvironmentDTO;
                var projectDTO = sourceObject.ProjectDTO;

                _originalCacheSetting = await _projectPropertiesService.GetCacheGoverningSetting(environmentDTO, projectDTO);

                // Each of these setters validates and raises the changed flag; the caller clears
                // that flag after the load.
                IsCacheEnabled = _originalCacheSetting.IsCacheEnabled;
                DocumentCacheMaxMemory = _originalCacheSetting.DocumentCacheMaxMemory;
                ReportCacheMaxMemory = _originalCacheSetting.ReportCacheMaxMemory;
                IsLibraryCacheSettingAvailable = _originalCacheSetting.IsLibraryCacheSettingAvailable;
                IsBookmarkCacheEnabled = _originalCacheSetting.IsBookmarkCacheEnabled;
                IsSubscriptionCacheEnabled = _originalCacheSetting.IsSubscriptionCacheEnabled;
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.GetCacheGoverningFailed, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Sends a new setting built from the current fields only when the section is changed and
        /// free of errors; otherwise it returns true without any call. False means the save threw
        /// and an error popup was shown.
        /// </summary>
        private async Task<bool> ApplyGoverningSettingChanges()
        {
            var environmentDTO = RestProject.EnvironmentDTO;
            var projectDTO = RestProject.ProjectDTO;
            // Null when the environment or its API status is missing; it is passed on unchanged.
            var webVersion = RestProject.Environment?.ApiStatus?.WebVersion;

            try
            {
                if (_CanApplyCacheSettingChanges)
                {
                    var cacheSetting = new RestCacheGoverningSetting
                    {
                        IsCacheEnabled = IsCacheEnabled,
                        DocumentCacheMaxMemory = DocumentCacheMaxMemory,
                        ReportCacheMaxMemory = ReportCacheMaxMemory,
                        IsLibraryCacheSettingAvailable = IsLibraryCacheSettingAvailable,
                        IsBookmarkCacheEnabled = IsBookmarkCacheEnabled,
                        IsSubscriptionCacheEnabled = IsSubscriptionCacheEnabled
                    };

                    await _projectPropertiesService.SaveCacheGoverningSetting(environmentDTO, projectDTO, cacheSetting, webVersion);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.UpdateCacheGoverningFailed, WindowId, MessengerInstance);
                return false;
            }
        }
        #endregion

        #region Quota Settings

        /// <summary>
        /// Reads the project quota, then the per-user quotas, and rebuilds UsersQuotaList from
        /// them. Each row is watched so that editing its size marks the section changed. On failure
        /// one error popup is shown and whatever was assigned before the failure stays.
        /// </summary>
        private async Task LoadQuotaSettings(RestProject sourceObject)
        {
            if (sourceObject == null)
            {
                _logger.Error($"Failed to load quota settings for rest project because it's null");
                return;
            }

            try
            {
                var environmentDTO = sourceObject.EnvironmentDTO;
                var projectDTO = sourceObject.ProjectDTO;

                var projectQuota = await _projectPropertiesService.GetProjectQuotaSetting(environmentDTO, projectDTO);
                // Goes through the setter, which also clears SelectedOption and sets the changed
                // flag.
                ProjectDataQuota = projectQuota;
                var usersQuotaSetting = await _projectPropertiesService.GetUsersQuotaSetting(environmentDTO, projectDTO);
                // Cleared so that a reload after Refresh replaces the earlier rows instead of
                // appending to them.
                UsersQuotaList.Clear();
                 foreach (var item in usersQuotaSetting)
                {
                    // Fresh DTOs are built for each row, so a row's edits do not touch the objects
                    // in usersQuotaSetting, which become HasBeenAddedUsers.
                    var newItem = new UserQuotaDataItem(new UserQuotaDTO()
                    {
                        Size = item.Size,
                        User = new OwnerDTO() {Id = item.User.Id, Name = item.User.Name}
                    }, _localizedConstantsService);

                    UsersQuotaList.Add(newItem);

                    // Weak subscription limited to Size: a size edit on any row marks the quota
                    // section changed and requeries Apply.
                    PropertyChangedEventManager.AddHandler(newItem, (sender, e) =>
                    {
                        RaiseQuotaChanged();

                    }, nameof(UserQuotaDataItem.Size));
                }

                // A new list over the same server objects, so adding or removing rows later does
                // not change it.
                HasBeenAddedUsers = new List<UserQuotaDTO>(usersQuotaSetting);
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.GetDataQuotaFailed, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Saves the project quota and then the user quotas, in that order, only when the section
        /// is changed and error-free. A failure in either call shows one error and returns false.
        /// The quota text is captured before the calls.
        /// </summary>
        private async Task<bool> ApplyDataStorageQuotaChanges()
        {
            var environmentDTO = RestProject.EnvironmentDTO;
            var projectDTO = RestProject.ProjectDTO;
            var projectDataQuota = ProjectDataQuota;

            try
            {
                if (_CanApplyQuotaChanges)
                {
                    await _projectPropertiesService.SaveProjectQuotaSetting(environmentDTO, projectDTO, projectDataQuota);
                    await _projectPropertiesService.SaveUsersQuotaSetting(environmentDTO, projectDTO, UsersQuotaList, HasBeenAddedUsers);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.UpdateQuotaSettingFailed, WindowId, MessengerInstance);
                return false;
            }
        }
        #endregion   
        #region Application Access

        /// <summary>
        /// Runs three dependent lookups: all security roles of the environment, the members of each
        /// role in this project, then each member's own roles. Any exception shows one error; if it
        /// is raised before the rebuild, the list stays as it was.
        /// </summary>
        private async Task LoadUserRoleAccessInfos(RestProject project)
        {
            if (project == null)
            {
                _logger.Error($"Failed to load user-role access info because the project object is null");
                return;
            }

            try
            {
                var env = project.Environment.EnvironmentDTO;
                var securityRoles = await _apiUserGroupsServiceLookups.GetSecurityRoles(env);

                var usersOrGroups = await GetMembersForAllRoles(project, env, securityRoles);

                var membersWithRoles = await GetApplicationAccessForEachMember(project, env, usersOrGroups);

                InitUserRoleAccessBrowsingObjects(membersWithRoles, project);
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.LoadAppAccessInfoFailed, WindowId, MessengerInstance);
            }
        }

        private async Task<List<UserOrGroupAccessDTO>> GetMembersForAllRoles(RestProject project,
            EnvironmentDTO env, List<EVRELORObjectDTO> securityRoles)
        {
            // One lookup per role, all started at once; the order of results does not matter
            // because they are flattened next.
            var usersInRoles = await Task.WhenAll(securityRoles.Select(async role =>
            {
                var users = await _apiUserGroupsServiceLookups.GetSecurityRoleMembersByProject(env, project.Id,
                    role.Id);
                return users;
            }));

            // Distinct uses the DTO's own equality, so a member holding two roles is listed once
            // only if its instances compare equal; roles returning [A, B] and [B] give [A, B, B]
            // before Distinct.
            return usersInRoles.SelectMany(p => p).Distinct().ToList();
        }

        /// <summary>
        /// Fetches every member's role access concurrently, users and groups through separate
        /// endpoints, and keys each result by its member.
        /// </summary>
        private async Task<Dictionary<EVRELORObjectDTO, List<SecurityRoleAccessDTO>>> GetApplicationAccessForEachMember(
            RestProject project, EnvironmentDTO env, List<UserOrGroupAccessDTO> allMembers)
        {
            var usersWithRoles = await Task.WhenAll(allMembers.Select(async member =>
            {
                if (member.Subtype == ObjectSubtype.User)
                {
                    var userAppAccess =
                        await _apiUserGroupsServiceLookups.GetUserSecurityRoles(env, member.Id, project.Id);
                    // Only the first project-role entry is read; a missing response, entry or list
                    // leaves the value null and skips the sort.
                    var allroles = userAppAccess?.ProjectRoleAccess?.FirstOrDefault()?.SecurityRoles;
                    // Sorts in place by Name using string.CompareTo, which is culture-aware.
                    allroles?.Sort((x, y) => x.Name.CompareTo(y.Name));
                    return new KeyValuePair<EVRELORObjectDTO, List<SecurityRoleAccessDTO>>(member,
                        allroles);
                }
                else
                {
                    var userAppAccess =
                        await _apiUserGroupsServiceLookups.GetUserGroupSecurityRoles(env, member.Id, project.Id);
                    var allroles = userAppAccess?.ProjectRoleAccess?.FirstOrDefault()?.SecurityRoles;
                    allroles?.Sort((x, y) => x.Name.CompareTo(y.Name));
                    return new KeyValuePair<EVRELORObjectDTO, List<SecurityRoleAccessDTO>>(member,
                        allroles);
                }
            }));

            // ToDictionary throws on a repeated member key, which LoadUserRoleAccessInfos catches
            // and reports as its load error.
            return usersWithRoles.ToDictionary(x => x.Key, x => x.Value);
        }

        private void InitUserRoleAccessBrowsingObjects(Dictionary<EVRELORObjectDTO, List<SecurityRoleAccessDTO>> userRolesDict,
            RestProject project)
        {
            // The cast relies on the getter having built the view over a
            // List<UserRoleAccessDataItem>; the list is edited in place instead of replacing the
            // view.
            var sourcelist = (List<UserRoleAccessDataItem>)UserRoleAccessBrowsingObjects.SourceCollection;
            sourcelist.Clear();
            if (!userRolesDict.IsEmpty())
            {
                userRolesDict.ForEach(p =>
                {
                    // A member whose roles came back null gets a null SecurityRoleAccessList.
                    sourcelist.Add(new UserRoleAccessDataItem
                    {
                        UserOrGroup = Workstation.Model.Services.RestServer.EVRELORDataObjectHelper.Create(project, p.Key),
                        SecurityRoleAccessList = p.Value
                    });
                });
            }

            // A plain List raises no change events, so the view must be refreshed to re-sort and
            // show the new rows.
            UserRoleAccessBrowsingObjects.Refresh();
            RaisePropertyChanged(nameof(UserRoleAccessBrowsingObjects));
        }
        #endregion

        /// <summary>
        /// Set by RaiseQuotaChanged on any quota edit and cleared only after a quota load.
        /// </summary>
        private bool _IsQuotaSettingsChanged { get; set; } = false;

        private bool _IsCacheGoverningSettingsChanged { get; set; } = false;

        /// <summary>
        /// Example: DocumentCacheMaxMemory edited to a value the validator rejects leaves this
        /// false, so cache changes alone cannot enable Apply.
        /// </summary>
        private bool _CanApplyCacheSettingChanges
        {
            get
            {
                return !HasErrors && _IsCacheGoverningSettingsChanged;
            }
        }

        private bool _CanApplyQuotaChanges
        {
            get
            {
                return !HasErrors && _IsQuotaSettingsChanged;
            }
        }

        /// <summary>
        /// Needs Save permission plus at least one section to apply; the data engine version only
        /// has to differ from its original, with no HasErrors check.
        /// </summary>
        protected override bool ApplyNativeChangesCanExecute()
        {
            return RestProject.CanPerformAction(PermissibleActions.Save) &&
                   (_CanApplyCacheSettingChanges || _IsDataEngineVersionChanged || _CanApplyQuotaChanges);
        }

        /// <summary>
        /// All three saves are started before any is awaited, so they run concurrently; each
        /// catches failures of its own service calls, shows its own popup and returns false.
        /// </summary>
        protected override async Task<bool> ApplyChangesExecute()
        {
            var isSuccessUpdateCacheGoverning = true;
            var isSuccessUpdateDataEngineVersion = true;
            var isSuccessUpdateQuota = true;

            var applyGoverningTask =  ApplyGoverningSettingChanges();
            var applyDataEngineTask = ApplyDataEngineVersionChanges();
            var applyQuotaTask = ApplyDataStorageQuotaChanges();

            await Task.WhenAll(applyGoverningTask, applyDataEngineTask, applyQuotaTask).RunModal(WindowId, MessengerInstance);

            // The tasks have finished, so these awaits only read results; all three are read so
            // one failure does not hide another.
            isSuccessUpdateCacheGoverning = await applyGoverningTask;
            isSuccessUpdateDataEngineVersion = await applyDataEngineTask;
            isSuccessUpdateQuota = await applyQuotaTask;

            // True only when every section either saved or had nothing to save.
            return isSuccessUpdateCacheGoverning && isSuccessUpdateDataEngineVersion && isSuccessUpdateQuota;
        }

        #region Data Engine Version
        /// <summary>
        /// Turns the selection into a number: first by matching it against a setting's Description
        /// and parsing that setting's Value, otherwise by parsing the selection itself. Example: a
        /// typed "7" that matches no Description parses to 7 and is sent. If neither parses,
        /// nothing is sent and true is still returned.
        /// </summary>
        private async Task<bool> ApplyDataEngineVersionChanges()
        {
            var environmentDTO = RestProject.EnvironmentDTO;
            var projectDTO = RestProject.ProjectDTO;

            try
            {
                if (_IsDataEngineVersionChanged)
                {
                    var selectedPropertySetItem = _projectEngineSettings.FirstOrDefault(x => x.Description == SelectedDataEngineVersion);
                    if (selectedPropertySetItem != null && int.TryParse(selectedPropertySetItem?.Value?.ToString(), out var selectedVersion))
                    {
                        await UpdateDataEngineVersion(selectedVersion, environmentDTO, projectDTO);
                    }
                    else if (int.TryParse(SelectedDataEngineVersion, out var enteredVersion))
                    {
                        await UpdateDataEngineVersion(enteredVersion, environmentDTO, projectDTO);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.UpdateDataEngineVersionFailed, WindowId, MessengerInstance);
                return false;
            }
        }

        private async Task UpdateDataEngineVersion(int selectedVersion, EnvironmentDTO envDTO, ProjectDTO projectDTO)
        {
            // A single value with Id 8, the same Id that the loaders treat as the current version.
            var propertyValueDto = new PropertySetValueDTO {Id = 8, Value = selectedVersion};
            await _apiDataServiceActions.UpdatePropertySetValues(envDTO, projectDTO.Id, ObjectType.Project, "C02146A211D46D60C0001786395B684F", new List<PropertySetValueDTO> {propertyValueDto});
        }

        /// <summary>
        /// Version entries from the last load; ApplyDataEngineVersionChanges matches the selection
        /// against their Description.
        /// </summary>
        private List<PropertySetValueDTO> _projectEngineSettings { get; set; }

        /// <summary>
        /// Tries GetProjectEngineSettings first and falls back to reading property-set values only
        /// when that gave no entries. A failed fallback disables the control with a load-failure
        /// tooltip and returns. Otherwise a missing ConfigureProjectDataEngine permission disables
        /// it with a no-privilege tooltip.
        /// </summary>
        private async Task LoadDataEngineVersions(RestProject sourceObject)
        {
            // Reset to enabled with the default tooltip on each load, since an earlier failure or
            // permission check may have disabled it.
            CanChangeDataEngineVersion = true;

            DataEngineVersionTooltip = _localizedConstantsService.DataEngineVersionTooltipText;

            int[] propIds = { 8, 9, 10 };
            
            _projectEngineSettings = await GetProjectEngineSettings(sourceObject);

            if (_projectEngineSettings.IsEmpty())
            {
                try
                {
                    var result = await _apiDataServiceActions.GetPropertySetValues(sourceObject.EnvironmentDTO,
                        sourceObject.Id, ObjectType.Project, "C02146A211D46D60C0001786395B684F", propIds);

                    // Keeps the first entry for each distinct Value, so a repeated version is
                    // listed once.
                    _projectEngineSettings = result.GroupBy(x => new { x.Value }).Select(g => g.First()).ToList();

                    // Looked up in the full result; LINQ grouping keeps the same object
                    // references, so tagging this entry also shows in the deduplicated list when
                    // this entry survived.
                    var currentDataEngineVersion = result.FirstOrDefault(v => v.Id == 8);

                    if (currentDataEngineVersion != null && currentDataEngineVersion.Value != null)
                    {
                        // Example: a Value of 5 becomes "5" followed by the localized
                        // current-version text, and that string is the original the selection is
                        // compared with.
                        var currentVersion = $"{currentDataEngineVersion.Value.ToString()} {_localizedConstantsService.CurrentVersionText}";
                        currentDataEngineVersion.Value = currentVersion;
                        _originalDataEngineVersion = currentVersion;
                    }

                    // In this path the choices are the Value strings, not Descriptions.
                    DataEngineVersions = _projectEngineSettings.Select(v => v.Value.ToString()).ToList();
                    // Selecting the original makes _IsDataEngineVersionChanged false right after
                    // loading.
                    SelectedDataEngineVersion = _originalDataEngineVersion;

                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to retrieve data engine version", ex);
                    DataEngineVersionTooltip = _localizedConstantsService.FailedToLoadDataEngineVersionText;
                    CanChangeDataEngineVersion = false;
                    return;
                }
            }
            
            // Runs after either successful path, so a loaded list can still be disabled for lack
            // of permission.
            if (!RestProject.CanPerformAction(PermissibleActions.ConfigureProjectDataEngine))
            {
                DataEngineVersionTooltip = _localizedConstantsService.NoPrivilegeForAction;
                CanChangeDataEngineVersion = false;
            }
        }

        /// <summary>
        /// Reads the engine-settings endpoint, deduplicates by Value, tags the Id 8 entry's
        /// Description as current and publishes the Descriptions as choices. An exception is only
        /// logged; the method returns projectSettings as it stood then, null if the call itself
        /// failed.
        /// </summary>
        private async Task<List<PropertySetValueDTO>> GetProjectEngineSettings(RestProject sourceObject)
        {
            List<PropertySetValueDTO> projectSettings = null;
            try
            {
                projectSettings = await _apiDataServiceActions.GetProjectEngineSettings(sourceObject.EnvironmentDTO, sourceObject.Id);

                projectSettings = projectSettings.GroupBy(x => new { x.Value }).Select(g => g.First()).ToList();

                // Searched after deduplication, so the Id 8 entry is tagged only if no earlier
                // entry had the same Value.
                var currentDataEngineVersion = projectSettings.FirstOrDefault(v => v.Id == 8);

                if (currentDataEngineVersion != null)
                {
                    currentDataEngineVersion.Description =
                        $"{currentDataEngineVersion.Description} {_localizedConstantsService.CurrentVersionText}";

                    _originalDataEngineVersion = currentDataEngineVersion.Description;
                }

                DataEngineVersions = projectSettings.Select(v => v.Description)?.ToList();
                SelectedDataEngineVersion = _originalDataEngineVersion;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to retrieve data engine version from new endpoint. ", ex);
            }
            return projectSettings;
        }

        /// <summary>
        /// Retrieves/Sets tooltip for Data Engine Version control
        /// </summary>
        public string DataEngineVersionTooltip
        {
            get { return _dataEngineVersionTooltip; }
            private set
            {
                if (value == _dataEngineVersionTooltip)
                    return;
                _dataEngineVersionTooltip = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns/Sets if Data Engine Version can be changed
        /// </summary>
        public bool CanChangeDataEngineVersion
        {
            get { return _canChangeDataEngineVersion; }
            private set
            {
                if (value == _canChangeDataEngineVersion)
                    return;
                _canChangeDataEngineVersion = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns/Sets the value of the Data Engine Version from UI
        /// </summary>
        public string SelectedDataEngineVersion
        {
            get { return _selectedDataEngineVersion; }
            set
            {
                if (value == _selectedDataEngineVersion)
                    return;
                _selectedDataEngineVersion = value;
                RaisePropertyChanged();
                // Revalidates and requeries Apply, which reads _IsDataEngineVersionChanged.
                Validate(this);
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public List<string> DataEngineVersions
        {
            get { return _dataEngineVersions; }
            private set
            {
                if (_dataEngineVersions != value)
                {
                    _dataEngineVersions = value;
                    RaisePropertyChanged();
                }
            }
        }

        private bool _IsDataEngineVersionChanged
        {
            // Plain string comparison: before any load both are null, so nothing counts as
            // changed, and re-selecting the tagged original clears the change.
            get { return _originalDataEngineVersion != _selectedDataEngineVersion; }
        }
        #endregion

        #region ADD Users

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                RaisePropertyChanged(() => IsSearching);
            }
        }

        public string SearchKeyWords
        {
            get { return _searchKeyWords; }
            set
            {
                _searchKeyWords = value;
                // Blank or whitespace text starts no search and leaves the previous results in
                // place.
                if (!string.IsNullOrWhiteSpace(_searchKeyWords))
                    GetSearchResults(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                RaisePropertyChanged(() => SearchKeyWords);
            }
        }

        private async Task GetSearchResults(CancellationToken token)
        {
            // IsSearching follows the ShowBusy scope for the whole search, including the early
            // return.
            using (new ShowBusy(WindowId, show => IsSearching = show))
            {
                var env = (SourceObject as RestProject)?.EnvironmentDTO;

                // Without a REST environment there is nothing to search.
                if (env == null)
                {
                    return;
                }

                var searchResultUsers = (await _apiUserGroupsServiceLookups.SearchUsersByName(env, SearchKeyWords, SearchPattern.ContainsAnyWord, token)
                    .ConfigureAwait(continueOnCapturedContext: false));

                // Results of a cancelled search are dropped instead of replacing the list.
                if (!token.IsCancellationRequested)
                {
                    SearchResultUsers = new ObservableCollection<EVRELORObjectDTO>(searchResultUsers);    
                }
            }
        }

        public ObservableCollection<EVRELORObjectDTO> SearchResultUsers
        {
            get { return _searchResultUsers; }
            set
            {
                _searchResultUsers = value;
                RaisePropertyChanged(() => SearchResultUsers);
            }
        }

        public EVRELORObjectDTO SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                
                // Picking a user already in the list only updates the selection; a new user gets a
                // row sized with the current project quota.
                if (_selectedUser != null && !UsersQuotaList.Any(u=> u.UserId == _selectedUser.Id))
                {
                    var newItem = new UserQuotaDataItem(new UserQuotaDTO
                    {
                        Size = ProjectDataQuota,
                        User = new OwnerDTO {Id = _selectedUser.Id, Name = _selectedUser.Name}
                    }, _localizedConstantsService);

                    UsersQuotaList.Add(newItem);

                    PropertyChangedEventManager.AddHandler(newItem, (sender, e) =>
                    {
                        RaiseQuotaChanged();

                    }, nameof(UserQuotaDataItem.Size));

                    // Adding a row counts as a quota change, which can enable Apply.
                    RaiseQuotaChanged(nameof(UsersQuotaList));
                }
                
                RaisePropertyChanged(() => SelectedUser);
            }
        }

        public RelayCommand SearchCommand { get;}

        public RelayCommand CleanKeyWordsCommand
        {
            get
            {
                return _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand = new RelayCommand(() =>
                {
                    // Empty text starts no search, so this only clears the box.
                    SearchKeyWords = string.Empty;
                }, false));
            }
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged(() => IsFocused);
            }
        }

        public RelayCommand FocusCommand
        {
            get
            {
                return _focusCommand ?? (_focusCommand = new RelayCommand(() =>
                {
                    IsFocused = true;
                }, false));
            }
        }

        public RelayCommand LostFocusCommand
        {
            get
            {
                return _lostFocusCommand ?? (_lostFocusCommand = new RelayCommand(() =>
                {
                    IsFocused = false;
                    // Clearing the keywords here starts no new search.
                    SearchKeyWords = string.Empty;
                }, false));
            }
        }

        public RelayCommand<UserQuotaDataItem> RemoveFromSelectedListCommand
        {
            get
            {
                return _removeFromSelectedListCommand ?? (_removeFromSelectedListCommand = new RelayCommand<UserQuotaDataItem>(user =>
                {
                    UsersQuotaList.Remove(user);
                    // Removing a row counts as a quota change, just like adding one.
                    RaiseQuotaChanged(nameof(UsersQuotaList));

                    // Resets the selection; with null, SelectedUser adds nothing and only
                    // notifies.
                    SelectedUser = null;
                }, false));
            }
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the cancellation helper is released; the disposing flag guards it, so calls with
        /// false release nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenHelper.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Shared by the cache setters; CallerMemberName supplies the calling property's name. The
        /// flag is set before RaiseCanExecuteChanged so the requery sees it.
        /// </summary>
        private void RaiseCacheGoverningChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
            Validate(this);
            _IsCacheGoverningSettingsChanged = true;
            ApplyChangesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same steps for the quota section; callers reporting a collection change pass its name
        /// explicitly.
        /// </summary>
        private void RaiseQuotaChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
            Validate(this);
            _IsQuotaSettingsChanged = true;
            ApplyChangesCommand.RaiseCanExecuteChanged();
        }
    }
}
