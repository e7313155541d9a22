/*
 * Backs a properties window for one workstation object. Assigning RestObject, LocalFileInfo or
 * RestLibraryShortcut passes through the SourceObject setter, which fills description, location
 * and certification fields at once. For a REST object it also starts a background fetch of full
 * object info, and for a recommendation object a background load of related content into
 * BrowsingDataObjects. Edits to base properties, ACLs, certification, VLDB settings and the cover
 * page decide whether ApplyChangesCommand is enabled, and ApplyChangesExecute sends the REST
 * changes to the server, raising an error box for each failed call. Child view models are watched
 * through weak property-change handlers, Initialize builds the tabs after the source object is
 * set, and Dispose releases the cancellation helper and the search view model.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Workstation.Model;
using Workstation.Model.ACL;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.Rest.Vldb;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.Model.Utils;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Utils.Plugin;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.PropertiesViewModels
{
    /// <summary>
    /// ViewModel for shown the two tabs, properties and ownership/certifications.
    /// </summary>
    public class ObjectPropertiesViewModel : PropertiesViewModelBase<ObjectPropertiesViewModel>, IObjectSearchProvider, IDisposable
    {
        /// <summary>
        /// Tab set taken from IPropertiesTabData in the constructor. Initialize shows it unchanged
        /// when there is no source object, and otherwise hands it to LoadPluginTabs together with
        /// the object's environment.
        /// </summary>
        private List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs;

        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        private readonly IRecommendationService _recommendationService;
        /// <summary>
        /// Created here and owned by this instance; its MutexCancellationToken is passed to every
        /// recommendation load started from the SourceObject setter, and Dispose releases it.
        /// </summary>
        private readonly CancellationTokenHelper _cancellationTokenHelper;
        private readonly IEditingRSDService _editingRSDService;
        private readonly IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private readonly IDefaultObjectPropertiesStatusData _defaultObjectPropertiesStatusData;
        private readonly ICertifyRestObjectService _certifyRestObjectService;


        /// <summary>
        /// Refilled from the plugin manager on each Initialize call that has a source object.
        /// NavigationCommand searches it by plugin object type, so while it is empty every object
        /// opens the built-in way.
        /// </summary>
        public List<PluginObjectEditorDTO> PluginObjectEditors { get; set; } = new List<PluginObjectEditorDTO>();

        /// <summary>
        /// Fallback filter that accepts every object. It is used whenever no filter has been
        /// supplied.
        /// </summary>
        private Predicate<IWorkstationObject> _defaultCanBeDisplayedPredicate = (p => true);

        private Predicate<IWorkstationObject> _canBeDisplayedPredicate;
        /// <summary>
        /// The getter never returns null: when the status data supplies a null predicate, the
        /// accept-all default is used instead, so every recommended object is shown.
        /// </summary>
        private Predicate<IWorkstationObject> CanRecommendationsBeDisplayedPredicate
        {
            get => _canBeDisplayedPredicate ?? _defaultCanBeDisplayedPredicate;
            set => _canBeDisplayedPredicate = value;
        }

        /// <summary>
        /// Stores the services, creates the search view model with this instance as its
        /// IObjectSearchProvider, and subscribes to its SelectedObject changes. Tabs and plugin
        /// editors are not built until Initialize runs.
        /// </summary>
        public ObjectPropertiesViewModel(IAPIDataServiceActions apiDataServiceActions,
            ICoverPageManager coverPageManageService,
            ICertifyRestObjectService certifyRestObjectService,
            IMessenger messenger,
            IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups,
            IRecommendationService recommendationService,
            ILocalizedConstantsService localizedConstantsService,
            IRestEnvironmentPAManageService paManageService,
            IInfrastructureService infrastructureService,
            IEditingRSDService editingRSDService,
            IDefaultObjectPropertiesStatusData defaultObjectPropertiesStatusData,
            IPluginManager pluginManager,
            IPropertiesTabData propertiesTabData)
            : base(messenger, pluginManager, localizedConstantsService)
        {
            _apiDataServiceActions = apiDataServiceActions;
            CoverPageManageService = coverPageManageService;
            _certifyRestObjectService = certifyRestObjectService;
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
            _recommendationService = recommendationService;
            _cancellationTokenHelper = new CancellationTokenHelper();
            _objectSearch = new ObjectSearchViewModel(this);
            _openExternalWebBrowserService = infrastructureService.OpenExternalWebBrowserService;
            _editingRSDService = editingRSDService;
            _defaultObjectPropertiesStatusData = defaultObjectPropertiesStatusData;

            // The field was written directly, bypassing the ObjectSearch setter, so the
            // subscription has to be added here; the setter removes this same subscription if the
            // search view model is later replaced. PropertyChangedEventManager holds the handler
            // weakly, so the subscription alone does not keep this view model alive.
            PropertyChangedEventManager.AddHandler(_objectSearch, new EventHandler<PropertyChangedEventArgs>(HandleSearchResultSelectedPropertyChanged), nameof(ObjectSearch.SelectedObject));

            _defaultTabs = propertiesTabData.ObjectPropertiesTabs;
            PlatformAnalyticsDossierViewModel = new PlatformAnalyticsDossierViewModel(paManageService);
        }

        /// <inheritdoc />
        public void Initialize()
        {
            // Call only after the source object has been assigned. Without one, the default tabs
            // are shown as they are and PluginObjectEditors keeps its previous contents.
            if (SourceObject == null)
            {
                PropertiesTabs = _defaultTabs;
                return;
            }
            // Null when the source is not a RestObject or has no project; LoadPluginTabs receives
            // that null.
            var environment = (SourceObject as RestObject)?.Project?.EnvironmentDTO;

            PluginObjectEditors = _pluginManager
                .GetObjectEditorDTOs()
                .ToList();

            LoadPluginTabs(_defaultTabs, environment, SourceObject, WindowId);
        }

        public ICoverPageManager CoverPageManageService { get; }

        public IMenuItemViewModel ContextMenuViewModel { get; set; }

        private FullObjectInfo<EVRELORObjectDTO> _fullObjectInfo;

        /// <summary>
        /// Gets or sets the full object info.
        /// </summary>
        /// <value>
        /// The full object info.
        /// </value>
        public FullObjectInfo<EVRELORObjectDTO> FullObjectInfo
        {
            get => _fullObjectInfo;
            // Order matters here. Listeners are told of the new info and of ACLGroup, which is
            // derived from it, and FillFullObjectInfo copies certification and location. Only then
            // is the ACL view model rebuilt from the same info.
            set
            {
                _fullObjectInfo = value;

                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.FullObjectInfo));
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.ACLGroup));

                FillFullObjectInfo(_fullObjectInfo);

                // The ACL view model is updated only if one is already attached. A null info gives
                // it an empty ObjectACLInfo built from a null instance, so no ACL data from an
                // earlier object remains.
                if (ObjectACL != null)
                {
                    if (_fullObjectInfo != null)
                    {
                        // OriginalACL is a separate list built from the fetched ACL entries, or
                        // null when the fetch returned none.
                        ObjectACL.AclInfo = new ObjectACLInfo(_fullObjectInfo.Instance)
                        {
                            OriginalACL = _fullObjectInfo.ACL?.ToList()
                        };
                    }
                    else
                    {
                        ObjectACL.AclInfo = new ObjectACLInfo(null);
                    }

                    // The as-cast passes null for any object that is not a RestDataset.
                    ObjectACL.SetRowLevelFilterTarget(_restObject as RestDataset);
                }
            }
        }

        private bool _isCertified;

        public bool IsCertified
        {
            get => _isCertified;
            // Re-evaluates the apply command, because ApplyNativeChangesCanExecute compares this
            // value with the certification state stored on the object.
            set
            {
                _isCertified = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsCertified));
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _isCertifyEnabled;

        public bool IsCertifyEnabled
        {
            get => _isCertifyEnabled;
            set
            {
                _isCertifyEnabled = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsCertifyEnabled));
            }
        }

        /// <summary>
        /// Stays false until some caller assigns VLDBSummary.
        /// </summary>
        public bool IsSupportVLDB => VLDBSummary != null;

        public override IWorkstationObject SourceObject
        {
            get => base.SourceObject;
            // Dispatches on the runtime type of the new object. RestObject is tested first, so
            // only one of the three fill paths runs. A preview-capable object is exposed
            // separately, whatever its type.
            protected set
            {
                base.SourceObject = value;
                if (value is RestObject)
                {
                    // The fetch is started without being awaited, so the setter returns before the
                    // server answers and FullObjectInfo is filled in later.
                    FillAdditionalInfo(value as RestObject).RunAsyncNoAwait();
                    if (value is IRecommendationObject)
                    {
                        // A refresh loads the related content again into a new, empty list.
                        BrowsingDataObjects = null;
                        // Also not awaited. It runs at the same time as the info fetch started
                        // above.
                        NavigationToObjectBrowsing(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                    }
                }
                else if (value is ILocalFileInfo)
                {
                    FillAdditionalInfo(value as ILocalFileInfo);
                }
                else if (value is RestLibraryShortcut)
                {
                    FillAdditionalInfo(value as RestLibraryShortcut);
                }

                if (value is IPreviewObject)
                {
                    PreviewObject = value as IPreviewObject;
                }
            }
        }

        #region REST Object

        private RestObject _restObject;

        public RestObject RestObject
        {
            get => _restObject;
            // Each typed setter writes only its own field and then goes through SourceObject. The
            // other two typed fields keep whatever values they held before.
            set
            {
                _restObject = value;
                SourceObject = _restObject;
            }
        }

        #endregion



        #region Local Object

        private ILocalFileInfo _localFileInfo;

        public ILocalFileInfo LocalFileInfo
        {
            get => _localFileInfo;
            // Assigning a local file never triggers a server fetch; the SourceObject setter only
            // copies its location.
            set
            {
                _localFileInfo = value;
                SourceObject = _localFileInfo;
            }
        }

        #endregion

        #region RestLibraryShortcut

        private RestLibraryShortcut _restLibraryShortcut;

        public RestLibraryShortcut RestLibraryShortcut
        {
            get => _restLibraryShortcut;
            // Shortcuts get their location built from names; no server fetch is started.
            set
            {
                _restLibraryShortcut = value;
                SourceObject = _restLibraryShortcut;
            }
        }
        #endregion

        private IPreviewObject _previewObject;
        public IPreviewObject PreviewObject
        {
            get => _previewObject;
            set
            {
                _previewObject = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.PreviewObject));
            }
        }

        #region ViewModel

        private ACLManagementViewModel _objectACL;
        public ACLManagementViewModel ObjectACL
        {
            get => _objectACL;
            set
            {
                // Moves both weak subscriptions (IsACLModified and SecurityFiltersChanged) from
                // the old ACL view model to the new one. Either change then re-evaluates the apply
                // command.
                if (_objectACL != value)
                {
                    PropertyChangedEventManager.RemoveHandler(_objectACL, new EventHandler<PropertyChangedEventArgs>(HandleViewModelPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ACLManagementViewModel.IsACLModified));
                    PropertyChangedEventManager.RemoveHandler(_objectACL, new EventHandler<PropertyChangedEventArgs>(HandleViewModelPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ACLManagementViewModel.SecurityFiltersChanged));
                    _objectACL = value;
                    PropertyChangedEventManager.AddHandler(_objectACL, new EventHandler<PropertyChangedEventArgs>(HandleViewModelPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ACLManagementViewModel.IsACLModified));
                    PropertyChangedEventManager.AddHandler(_objectACL, new EventHandler<PropertyChangedEventArgs>(HandleViewModelPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ACLManagementViewModel.SecurityFiltersChanged));
                    RaisePropertyChanged(nameof(ObjectPropertiesViewModel.ObjectACL));
                }
            }
        }

        /// <summary>
        /// Shared by the ACL and VLDB view models. The refresh is sent through
        /// WorkstationDispatcher.Invoke, so it runs on the dispatcher whatever thread raised the
        /// change.
        /// </summary>
        private void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WorkstationDispatcher.Invoke(() =>
            {
                ApplyChangesCommand.RaiseCanExecuteChanged();
            });
        }


        private bool _isPropagateACLToChildren;
        public bool IsPropagateACLToChildren
        {
            get => _isPropagateACLToChildren;
            set
            {
                // Any toggle marks the ACL as modified, even one that returns the value to its
                // starting state. Without an ObjectACL the mark is dropped.
                _isPropagateACLToChildren = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsPropagateACLToChildren));
                IsACLModified = true;
            }
        }

        /// <inheritdoc />
        public bool IsVLDBModified
        {
            // Delegates to the VLDB view model. It reads false and ignores writes while
            // VLDBSummary is null.
            get => VLDBSummary?.IsVLDBModified ?? false;
            set
            {
                if (VLDBSummary != null)
                {
                    VLDBSummary.IsVLDBModified = value;
                }
            }
        }

        public bool IsACLModified
        {
            // Delegates to the ACL view model. It reads false and ignores writes while ObjectACL
            // is null.
            get => ObjectACL?.IsACLModified ?? false;
            set
            {
                if (ObjectACL != null)
                {
                    ObjectACL.IsACLModified = value;
                }
            }
        }

        /// <summary>
        /// Falls back to AccessControlGroup.Custom until the full info and its instance are
        /// available.
        /// </summary>
        public AccessControlGroup ACLGroup => FullObjectInfo?.Instance?.ACG ?? AccessControlGroup.Custom;

        public bool CanShowObjectSecurity
        {
            get
            {
                // True only for a RestDataset whose subtype is ObjectSubtype.ReportEmmaCube; every
                // other object gets false.
                if (RestObject is RestDataset)
                {
                    if (RestObject?.Subtype == ObjectSubtype.ReportEmmaCube)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private async Task<bool> ApplyRestObjectChanges()
        {
            // Local files and shortcuts return success without sending anything. A cover-page-only
            // change on a local file therefore completes as a success.
            var restObject = SourceObject as RestObject;
            if (restObject == null)
            {
                return true;
            }


            var TaskList = new List<Task>();
            // All four flags start as true, so a step that is skipped counts as a success.
            var isSuccessUpdateProperties = true;
            var isSuccessUpdateACLs = true;
            var isSuccessUpdateCertification = true;
            var isSuccessUpdateVLDBSetting = true;
            // The base-property update is awaited on its own, modally, before the ACL and
            // certification tasks are created, so a rename always finishes first.
            if (AreBasePropertiesChanged)
            {
                isSuccessUpdateProperties = await UpdateRestObjectProperties(restObject, this.Name, this.Abbreviation, this.Description)
                    .RunModal(this.WindowId, this.MessengerInstance);
            }

            // Runs on the thread pool. It reads IsACLModified there and skips the update when the
            // ACL is unchanged.
            TaskList.Add(Task.Run(async () =>
            {
                if (IsACLModified == false) return;
                isSuccessUpdateACLs = await UpdateRestObjectACLs(restObject);
            }));

            // Sent only when the object carries a certification object and the requested state
            // differs from it. For example, stored false and IsCertified true sends a certify
            // request.
            TaskList.Add(Task.Run(async () =>
            {
                var certifiableRestObject = restObject as IHasCertification;

                if (certifiableRestObject?.CertificationObject == null ||
                    (IsCertified == certifiableRestObject.CertificationObject.IsCertified)) return;

                isSuccessUpdateCertification = await _certifyRestObjectService.CertifyRestObject(restObject, IsCertified, WindowId);
            }));

            // A reset produces a single delete task. Otherwise each property set is sent in turn
            // and awaited right here, while the ACL and certification tasks may already be
            // running.
            if (VLDBSummary != null && VLDBSummary.ShouldUpdatePropertiesValue())
            {
                if (VLDBSummary.ShouldResetProperties())
                {
                    TaskList.Add(Task.Run(async () =>
                    {
                        // Nothing has written the flag yet in the reset branch, so this check
                        // passes and the delete always runs.
                        if (isSuccessUpdateVLDBSetting == false) return;
                        isSuccessUpdateVLDBSetting = await DeleteVLDBSetting(restObject);

                    }));
                }
                else
                {
                    // Stops sending at the first failure. With three sets where the second fails,
                    // the first is saved, the second raises an error box, and the third is never
                    // sent.
                    foreach (var vldbSetting in VLDBSummary.VLDBPutDataList)
                    {
                        if (isSuccessUpdateVLDBSetting)
                        {
                            isSuccessUpdateVLDBSetting = await UpdateVLDBSettings(restObject, vldbSetting)
                                .RunModal(WindowId, MessengerInstance);
                        }
                    }
                }

            }

            // Waits for the ACL, certification and VLDB-delete tasks, run modally against this
            // window.
            await Task.WhenAll(TaskList).RunModal(WindowId, MessengerInstance);

            // Any failed step returns false before the refetch below. ApplyChangesExecute then
            // enables the command again so the user can retry.
            if (!isSuccessUpdateProperties || !isSuccessUpdateACLs || !isSuccessUpdateCertification
                || !isSuccessUpdateVLDBSetting)
            {
                return false;
            }

            if (isSuccessUpdateACLs)
            {
                // Refetches so the object's DTO reflects what the server now holds. The
                // FullObjectInfo property itself is not reassigned, so its ACL snapshot stays the
                // one loaded before the apply.
                var fullObjectInfo = await GetAdditionalInfo(restObject);
                // If the refetch fails, GetAdditionalInfo returns null, and the current DTO is
                // kept.
                if (fullObjectInfo?.Instance != null)
                {
                    restObject.EVRELORObjectDTO = fullObjectInfo.Instance;
                }
            }

            return true;
        }

        private void ShowFailedUpdatePropertiesWindow(string objetName, Exception ex)
        {
            // Logs the error and sends an error box to this window with the exception message as
            // extra detail. Every update helper calls this, so an apply with several failures
            // shows several boxes.
            var msg = string.Format(_localizedConstantsService.FAILED_PROPERTIES_UPDATE, objetName);
            _logger.Error(msg, ex);
            var message = new CreateMessageBoxMessage(WindowId, msg, Constants.ERROR_CAPTION, WorkstationMessageBoxButton.OK, System.Windows.MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
            {
                AdditionalInformation = ex.Message
            };
            MessengerInstance.Send(message);
        }

        private async Task<bool> UpdateVLDBSettings(RestObject restObject, VLDBPropertySetDTO vldbSetting)
        {
            var env = restObject.Project.EnvironmentDTO;
            var project = restObject.Project.ProjectDTO;
            var guid = restObject.Id;
            var type = restObject.EVRELORObjectDTO.Type;
            // The set's Properties are serialized to JSON with Newtonsoft and sent under the set's
            // Name.
            var payload = JsonConvert.SerializeObject(vldbSetting.Properties);
            try
            {
                // A thrown exception becomes an error box and a false result; nothing is rethrown
                // to the caller.
                await _apiDataServiceActions.UpdateObjectVLDBPropertySets(env, project, guid, vldbSetting.Name, type, payload);
                return true;
            }
            catch (Exception ex)
            {
                ShowFailedUpdatePropertiesWindow(restObject.Name, ex);
                return false;
            }
        }

        private async Task<bool> DeleteVLDBSetting(RestObject restObject)
        {
            var env = restObject.Project.EnvironmentDTO;
            var project = restObject.Project.ProjectDTO;
            var guid = restObject.Id;
            var type = restObject.EVRELORObjectDTO.Type;
            try
            {
                // Unlike the update, no set name is passed: the call targets the object as a whole
                // by id and type.
                await _apiDataServiceActions.DeleteObjectVLDBPropertySets(env, project, guid, type);
                return true;
            }
            catch (Exception ex)
            {
                ShowFailedUpdatePropertiesWindow(restObject.Name, ex);
                return false;
            }
        }

        private async Task<bool> UpdateRestObjectProperties(RestObject restObject, string newName, string newAbbreviation, string newDescription)
        {
            try
            {
                // The snapshot is built from the DTO before the rename, because the rename
                // replaces restObject's DTO in place.
                var oldWorkstationObject = EVRELORDataObjectHelper.Create(restObject.EVRELORObjectDTO, restObject.Project, restObject.ParentDataObject);
                //Save a copy of the dataObject that exists before being renamed
                var originalObjectList = new List<IWorkstationObject> { oldWorkstationObject };

                //Rename the Object
                _sourceObject = await DoRenameWorkStationDataObject(restObject, newName, newAbbreviation, newDescription);

                // The renamed object was written to the _sourceObject field rather than through
                // the SourceObject setter, so no refetch or recommendation reload starts. The
                // operation, broadcast through the messenger, carries the old snapshot as source
                // and the renamed object as target.
                var operation = new DataObjectOperation(WorkStationObjectAction.Rename, null, null)
                {
                    SourceList = originalObjectList,
                    TargetList = new List<IWorkstationObject> { SourceObject },
                    ExpectedSmartFolder = ClientObjectTypeExtensions.ValidSmartFolder(restObject),
                    ExpectedParentBrowsingNode = restObject.ParentDataObject,
                };
                MessengerInstance.Send(operation);

                return true;
            }
            catch (Exception ex)
            {
                // Covers failures from both the snapshot and the rename;
                // DoRenameWorkStationDataObject rethrows so that the error box is raised here.
                ShowFailedUpdatePropertiesWindow(restObject.Name, ex);
                return false;
            }
        }

        private async Task<IWorkstationObject> DoRenameWorkStationDataObject(RestObject workstationObject, string renameToName, string newAbbreviation, string newDescription)
        {
            var env = workstationObject.Project.Environment.EnvironmentDTO;
            var project = workstationObject.Project.ProjectDTO;
            var objDTO = workstationObject.EVRELORObjectDTO;
            try
            {
                // Sends the new name, abbreviation and description together, with null as the
                // final argument. On success the same RestObject instance is returned, holding the
                // new DTO.
                var newObject = await _apiDataServiceActions.UpdateEVRELORObject(env, project, objDTO, renameToName, newAbbreviation, newDescription, null);
                workstationObject.EVRELORObjectDTO = newObject;
                return workstationObject;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Rename {workstationObject.Name} to {renameToName} failed. Error:{ex.ToString()}";
                _logger.Error(errorMessage);
                // The error is logged here and also surfaced by the caller, which produces the
                // error box.
                throw; // throw it up the stack to allow the caller to notify the user and determine how to handle it.
            }
        }

        private async Task<bool> UpdateRestObjectACLs(RestObject restObject)
        {
            // Repeats the check made by the calling task, so the method is also safe to call on
            // its own when nothing has changed.
            if (IsACLModified == false) return true;
            try
            {
                // The original list comes from the FullObjectInfo snapshot and the updated list
                // from the trustee rows' DataItem values. Either can be null when the info or the
                // ACL view model is missing.
                var originalACLs = FullObjectInfo?.ACL?.ToACLDataObjects();
                var updatedDTOs = ObjectACL?.AclInfo?.TrusteeList?.Select(p => p.DataItem).ToList();
                var result = await DoUpdateRestObjectACLs(restObject, originalACLs, updatedDTOs, IsPropagateACLToChildren);
                return result;
            }
            catch (Exception ex)
            {
                ShowFailedUpdatePropertiesWindow(restObject.Name, ex);
                return false;
            }
        }
        private async Task<bool> DoUpdateRestObjectACLs(RestObject restObject, IEnumerable<AccessControlListDataObject> originalACLs, IEnumerable<AccessControlListDataObject> updatedDTOs, bool shouldPropagateAclToChildren)
        {
            var env = restObject.Project.Environment.EnvironmentDTO;
            var project = restObject.Project.ProjectDTO;
            var objDTO = restObject.EVRELORObjectDTO;

            try
            {
                // Sends both the original and the updated lists, plus the propagate-to-children
                // choice.
                await _apiDataServiceActions.UpdateEVRELORObjectACL(env, project, objDTO, originalACLs, updatedDTOs, shouldPropagateAclToChildren);
                return true;
            }
            catch (UpdateNoChangeException)
            {
                // A no-change answer from the server counts as a success and clears the modified
                // mark, so the command no longer sees pending ACL edits.
                IsACLModified = false;
                return true;
            }
            catch (Exception ex)
            {
                ShowFailedUpdatePropertiesWindow(restObject.Name, ex);
                return false;
            }
        }

        #endregion

        protected override bool ApplyNativeChangesCanExecute()
        {
            // Blocks a second apply while one is running. After a successful apply the flag is
            // left set, so the command stays disabled for this instance.
            if (_isApplyingChanges)
            {
                return false;
            }

            // For a REST object, any single pending change enables the command. For example, only
            // a changed cover page is enough.
            if (SourceObject is RestObject)
            {
                var securityFiltersChanged = ObjectACL?.SecurityFiltersChanged ?? false;
                if (IsACLModified || AreBasePropertiesChanged || IsVLDBModified || securityFiltersChanged || CoverPageChanged)
                {
                    return true;
                }
            }

            // Certification is tested separately, so a certify toggle enables the command even
            // when nothing else has changed.
            if (SourceObject is IHasCertification)
            {
                var certification =
                    (SourceObject as IHasCertification)
                    .CertificationObject;
                if (certification != null && IsCertified != certification.IsCertified)
                {
                    return true;
                }
            }
            // This test uses the concrete LocalFileInfo class; for it only a cover-page change
            // counts.
            if (SourceObject is LocalFileInfo)
            {
                if (CoverPageChanged)
                {
                    return true;
                }
            }
            return false;
        }

        private bool _isApplyingChanges = false;

        protected override async Task<bool> ApplyChangesExecute()
        {
            // The flag is set and the command re-evaluated before the first await, so the button
            // is disabled while the server calls run.
            _isApplyingChanges = true;
            ApplyChangesCommand.RaiseCanExecuteChanged();
            //apply the changed properties back to the server
            var isSuccessApplyingChanges = await ApplyRestObjectChanges();
            if (isSuccessApplyingChanges)
            {
                return true;
            }
            else
            {
                // Only a failure clears the flag, letting the user correct the input and apply
                // again.
                _isApplyingChanges = false;
                ApplyChangesCommand.RaiseCanExecuteChanged();
                return false;
            }
        }

        private RelayCommand _objectSecurityAccessCommand;
        public RelayCommand ObjectSecurityAccessCommand
        {
            get
            {
                // Created on first read and cached. It is enabled only when CanShowObjectSecurity
                // holds.
                return _objectSecurityAccessCommand
                   ?? (_objectSecurityAccessCommand = new RelayCommand(
                                          ShowObjectSecurityAccess,
                                          CanShowObjectSecurityAccess));
            }
        }

        private void ShowObjectSecurityAccess()
        {
            // When the command is enabled, CanShowObjectSecurity ensures the cast yields a
            // RestDataset.
            var message = new CreateObjectSecurityAccessWindowMessage(RestObject as RestDataset)
            {
                ParentWindowId = WindowId
            };
            MessengerInstance.Send(message);
        }

        private bool CanShowObjectSecurityAccess()
        {
            return CanShowObjectSecurity;
        }

        private bool _coverPageChanged;
        private bool CoverPageChanged
        {
            get => _coverPageChanged;
            set
            {
                // Re-evaluates the apply command only when the value actually changes. Nothing in
                // this class sets it back to false.
                if (_coverPageChanged != value)
                {
                    _coverPageChanged = value;
                    ApplyChangesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private RelayCommand _coverPageCommand;

        public RelayCommand CoverPageCommand
        {
            get
            {
                // Opens the cover-page window with a callback. The callback hands back an edited
                // object, which replaces SourceObject and runs its setter; for a REST object that
                // means a fresh info fetch. Non-workstation objects are ignored.
                return _coverPageCommand ?? (_coverPageCommand = new RelayCommand(
                    () =>
                    {
                        void HandleChangesFromCoverPage(IPreviewObject changedSourceObject)
                        {
                            if (changedSourceObject is IWorkstationObject value)
                            {
                                SourceObject = value;
                                CoverPageChanged = true;
                            }
                        }
                        var createCoverPageWindowMessage = new CreateCoverPageWindowMessage(SourceObject as IPreviewObject, HandleChangesFromCoverPage) { ParentWindowId = WindowId };
                        this.MessengerInstance.Send(createCoverPageWindowMessage);
                    }));
            }
        }


        private RelayCommand _advancedACLCommand;

        public RelayCommand AdvancedACLCommand
        {
            get
            {
                // ObjectACL and its AclInfo must be set before this command runs, because both are
                // read without null checks.
                return _advancedACLCommand ?? (_advancedACLCommand = new RelayCommand(
                    () =>
                    {
                        void HandleChangesFromAdvancedAcl(ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>> changedACLList)
                        {
                            // Clears the selection on each returned row, then swaps in the whole
                            // list and marks the ACL as modified. A null list clears the trustees
                            // entirely.
                            changedACLList?.ForEach(p =>
                            {
                                p.IsSelected = false;
                            });
                            ObjectACL.AclInfo.TrusteeList = changedACLList;
                            IsACLModified = true;
                        }
                        CreateAdvancedACLWindowMessage advancedAclWindowMessage = new CreateAdvancedACLWindowMessage(HandleChangesFromAdvancedAcl)
                        {
                            TrusteeList = ObjectACL.AclInfo.TrusteeList,
                            ParentWindowId = WindowId
                        };
                        this.MessengerInstance.Send(advancedAclWindowMessage);

                    }));
            }
        }

        private void FillAdditionalInfo(ILocalFileInfo localFileInfo)
        {
            // A local file's location comes straight from the file info. Raising PreviewObject
            // lets the view refresh the preview.
            this.Location = localFileInfo.Location;
            FillPreviewObjectInfo();
        }

        private async Task FillAdditionalInfo(RestObject sourceObject)
        {

            // Logs a null object and returns without touching any property.
            if (sourceObject == null)
            {
                _logger.Error($"Fill object's information failed, because it's NULL as unexpected.");
                return;
            }

            // Description, abbreviation, version and certification are shown from the object at
            // once, before the server answers.
            FillDTOObjectInfo(sourceObject);

            // On failure GetAdditionalInfo has already shown a popup and returns null, so only a
            // log entry is added here and all fields keep their quick values.
            var fullObjectInfo = await GetAdditionalInfo(sourceObject);
            if (fullObjectInfo != null)
            {
                // The FullObjectInfo setter runs first, updating location and the ACL view model.
                // The object's DTO is then replaced by the fetched instance, and the analytics
                // dossier view model is initialized last.
                FullObjectInfo = fullObjectInfo;
                sourceObject.EVRELORObjectDTO = FullObjectInfo.Instance;
                if (sourceObject is IPreviewObject)
                {
                    FillPreviewObjectInfo();
                }
                PlatformAnalyticsDossierViewModel.Initialize(sourceObject);
            }
            else
            {
                _logger.Error($"Unable to fill additional info");
            }
        }

        private async Task<FullObjectInfo<EVRELORObjectDTO>> GetAdditionalInfo(RestObject sourceObject)
        {
            if (sourceObject == null)
            {
                _logger.Error("Can't get additional info for a null object");
                return null;
            }

            // Reads the project and DTO before the try, so only the service call itself is covered
            // by the catch.
            var env = sourceObject.Project.EnvironmentDTO;
            var sourceInstance = sourceObject.EVRELORObjectDTO;
            var project = sourceObject.Project.ProjectDTO;

            try
            {

                var fullObjectInfo = await _apiDataServiceActions.GetExtraInformation(env, project,
                    sourceInstance);
                return fullObjectInfo;
            }
            catch (Exception ex)
            {
                var msg = $"Try to get object({sourceInstance.Name})'s extra information failed";
                // Failures pop up an error in this window and return null; callers treat null as
                // "keep the current data".
                ex.PopupErrorMessage(msg, WindowId, MessengerInstance);
                return null;
            }
        }

        /// <summary>
        /// Gets the platform analytics dossier view model.
        /// </summary>
        /// <value>
        /// The platform analytics dossier view model.
        /// </value>
        public PlatformAnalyticsDossierViewModel PlatformAnalyticsDossierViewModel { get; }

        private void FillAdditionalInfo(RestLibraryShortcut shortcutObject)
        {
            // Shortcuts have no abbreviation or version, so both are cleared.
            Abbreviation = string.Empty;
            this.Version = string.Empty;
            var restProject = shortcutObject.Project;
            // The location joins the environment name, project name and shortcut name in that
            // order. SourceObject is already the shortcut here, because the base setter ran before
            // this call.
            var paths = new List<string> {
                    SourceObject.GetEnvironment().Name,
                    restProject.Name,
                    shortcutObject.Name
                };
            this.Location = StringUtils.GetAppendedObjectLocation(paths);
        }

        private void FillDTOObjectInfo(RestObject dataObject)
        {
            // The backing fields are written directly instead of going through the Description and
            // Abbreviation setters, and the change events are raised by hand.
            _description = dataObject.Description;
            RaisePropertyChanged(nameof(Description));

            _abbreviation = dataObject.Abbreviation;
            RaisePropertyChanged(nameof(Abbreviation));

            Version = dataObject.Version;

            // The certification state is copied only when the object has a certification object;
            // otherwise the previous value stays.
            var certificationObject = (dataObject as IHasCertification)?.CertificationObject;
            if (certificationObject != null)
            {
                _isCertified = certificationObject.IsCertified;
                RaisePropertyChanged(nameof(IsCertified));
            }

            // Enables the certify control only when the object lists Certify among its permitted
            // actions.
            IsCertifyEnabled = dataObject.CanPerformAction(PermissibleActions.Certify);
        }

        private void FillPreviewObjectInfo()
        {
            RaisePropertyChanged(nameof(PreviewObject));
        }


        private void FillFullObjectInfo(FullObjectInfo<EVRELORObjectDTO> fullObjectInfo)
        {
            // Does nothing for null info, so location and certification keep their earlier values.
            if (fullObjectInfo == null) return;
            // Certified only when a status exists and reports true; a missing status counts as
            // false. Only the backing field is set, so no IsCertified change event or command
            // refresh fires from here.
            _isCertified = fullObjectInfo.Instance.CertifyStatus?.Certified == true;
            // For a non-REST source, GetPaths is not called and the name list passed on is null.
            Location = StringUtils.GetAppendedObjectLocation((SourceObject as RestObject)?.GetPaths(fullObjectInfo.Ancestors).Select(p => p.Name).ToList());
            RaisePropertyChanged(nameof(Location));
        }


        #region Object Search

        private ObjectSearchViewModel _objectSearch;

        /// <summary>
        /// Gets or sets the object search.
        /// </summary>
        /// <value>
        /// The object search.
        /// </value>
        public ObjectSearchViewModel ObjectSearch
        {
            get => _objectSearch;
            set
            {
                // Mirrors the constructor: the weak SelectedObject subscription moves from the old
                // search view model to the new one.
                if (_objectSearch != value)
                {
                    PropertyChangedEventManager.RemoveHandler(_objectSearch, new EventHandler<PropertyChangedEventArgs>(HandleSearchResultSelectedPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ObjectSearchViewModel.SelectedObject));
                    _objectSearch = value;
                    PropertyChangedEventManager.AddHandler(_objectSearch, new EventHandler<PropertyChangedEventArgs>(HandleSearchResultSelectedPropertyChanged), nameof(global::Workstation.ViewModel.Widgets.ObjectSearchViewModel.SelectedObject));
                    RaisePropertyChanged(nameof(ObjectPropertiesViewModel.ObjectSearch));
                }
            }
        }

        private void HandleSearchResultSelectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Adds the picked user or group as a trustee, but only when the ACL's add command
            // accepts it; without an ObjectACL the pick is ignored.
            if (e.PropertyName.Equals(nameof(ObjectSearch.SelectedObject)))
            {
                if (ObjectSearch != null && ObjectSearch.SelectedObject != null)
                {
                    if (ObjectACL?.AddNewTrusteeCommand.CanExecute(ObjectSearch.SelectedObject) ?? false)
                    {
                        ObjectACL?.AddNewTrusteeCommand.Execute(ObjectSearch.SelectedObject);
                    }
                }
            }
        }

        private bool _isSearching;

        public bool IsSearching
        {
            get => _isSearching;
            private set
            {
                _isSearching = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsSearching));
            }
        }

        public async Task<IEnumerable<EVRELORObjectDTO>> Search(string keyword, CancellationToken cancelToken)
        {
            // ShowBusy switches IsSearching on for the duration of the search and off again when
            // the block ends.
            using (new ShowBusy(WindowId, show => IsSearching = show))
            {
                var project = (SourceObject as RestObject)?.Project;
                if (project != null)
                {
                    // ConfigureAwait(false) lets the rest of the method, including the end of the
                    // busy block, run off the UI thread.
                    var list = await _apiUserGroupsServiceLookups.SearchUsersAndUserGroupsByName(project.EnvironmentDTO, keyword,
                        SearchPattern.ContainsAnyWord, cancelToken).ConfigureAwait(false);

                    // Results from a cancelled search are dropped, and the empty list below is
                    // returned instead.
                    if (cancelToken.IsCancellationRequested== false)
                    {
                        return list;
                    }
                }
            }

            // Also the result for sources without a REST project, so searching them always yields
            // nothing.
            return new List<EVRELORObjectDTO>();
        }

        #endregion


        #region Navigation


        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                // Ending a load also clears the partial-load flag, so the view never shows a
                // partial state after loading has finished.
                if (value == false)
                {
                    IsPartiallyLoaded = false;
                }
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsLoading));
            }
        }

        private bool _isPartiallyloaded;

        public bool IsPartiallyLoaded
        {
            get => _isPartiallyloaded;
            set
            {
                _isPartiallyloaded = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsPartiallyLoaded));
            }
        }

        private ListCollectionView _browsingDataObjects;

        /// <summary>
        /// Gets or sets the browsing data objects.
        /// </summary>
        /// <value>
        /// The browsing data objects.
        /// </value>
        public ListCollectionView BrowsingDataObjects
        {
            // Never returns null. After a null is assigned, the next read creates a fresh, empty
            // view over a new list.
            get => _browsingDataObjects ?? (_browsingDataObjects = new ListCollectionView(new List<WidgetCollectionDataItem<IWorkstationObject>>()));
            set
            {
                _browsingDataObjects = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.BrowsingDataObjects));
            }
        }

        /// <summary>
        /// Starts true and is set false by the error callback; nothing in this class sets it back
        /// to true.
        /// </summary>
        private bool _isGetRecommendationsSuccessful = true;

        public bool IsGetRecommendationsSuccessful
        {
            get => _isGetRecommendationsSuccessful;
            set
            {
                _isGetRecommendationsSuccessful = value;
                RaisePropertyChanged(nameof(ObjectPropertiesViewModel.IsGetRecommendationsSuccessful));
            }
        }




        private RelayCommand<IWorkstationObject> _navigationCommand;

        /// <summary>
        /// Gets the navigation command.
        /// </summary>
        /// <value>
        /// The navigation command.
        /// </value>
        public RelayCommand<IWorkstationObject> NavigationCommand
        {
            get
            {
                // Enabled only for dossiers and RSDs, through CanOpenObject. A plugin editor
                // registered for the object's type with a non-blank Item opens the object through
                // the plugin when CanDoubleClickExecute allows it; otherwise the built-in opener
                // is used.
                return _navigationCommand ?? (_navigationCommand = new RelayCommand<IWorkstationObject>(
                           async (dataObject) =>
                           {
                               var pluginObjectEditor = PluginObjectEditors.FirstOrDefault(x => x.ObjectType == dataObject.WorkstationObjectType.GetPluginObjectType());
                               if (string.IsNullOrWhiteSpace(pluginObjectEditor?.Item) == false)
                               {
                                   string pluginId = pluginObjectEditor.PackageId;

                                   var menu =
                                   _pluginManager.GetMenuItemDTO(pluginId, pluginObjectEditor.Item);
                                   if (await dataObject.CanDoubleClickExecute(menu, MessengerInstance, WindowId))
                                   {
                                       var windowInfoDTO = _pluginManager.GetWindowInfoDTO(pluginId, menu.WindowKey);
                                       dataObject.OpenIWorkstationObjectWithPlugin(menu, MessengerInstance, WindowId, windowInfoDTO);
                                   }
                                   else
                                   {
                                       OpenIWorkstationObject(dataObject);
                                   }
                               }
                               else
                               {
                                   OpenIWorkstationObject(dataObject);
                               }
                           },
                            CanOpenObject));
            }
        }

        private string GetUniqueKey(string pluginId)
        {
            return $"{WindowId}/{pluginId}";
        }

        private void OpenIWorkstationObject(IWorkstationObject dataObject)
        {
            // Any other object type falls through and nothing happens.
            switch (dataObject.WorkstationObjectType)
            {
                case ClientObjectType.Dossier:
                    (dataObject as IDossierObject).OpenDossier(this.WindowId, this.MessengerInstance);
                    break;
                case ClientObjectType.ReportServicesDocument:
                    OpenRSD(dataObject as RestObject);
                    break;
            }
        }

        private bool CanOpenObject(IWorkstationObject selectedWorkstationObject)
        {
            // Null input and any type other than dossier or RSD disable navigation.
            if (selectedWorkstationObject == null) return false;
            return selectedWorkstationObject.WorkstationObjectType == ClientObjectType.Dossier
                || selectedWorkstationObject.WorkstationObjectType == ClientObjectType.ReportServicesDocument;
        }

        private void OpenRSD(RestObject restObject)
        {
            try
            {
                // Builds the RSD link and opens it in an external browser for the object's
                // environment. Any exception becomes an error popup; restObject?.Name keeps the
                // message working when the cast produced null.
                var rsdLink = _editingRSDService.GetRSDLink(restObject);
                var env = restObject.Project.EnvironmentDTO;
                _openExternalWebBrowserService.OpenWebBrowser(env, rsdLink, true, WindowId, restObject.Name);
            }
            catch (Exception ex)
            {
                var errMsg = string.Format(Constants.TRY_OPEN_RSD_FAILED, restObject?.Name);
                ex.PopupErrorMessage(errMsg, WindowId, this.MessengerInstance);
            }
        }


        private RelayCommand<object> _selectionChangedCommand;

        /// <summary>
        /// Gets the selection changed command.
        /// </summary>
        /// <value>
        /// The selection changed command.
        /// </value>
        public RelayCommand<object> SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<object>(
                    (selectedCollection) =>
                    {

                    }));
            }
        }

        private async Task NavigationToObjectBrowsing(CancellationToken token)
        {
            // IsLoading stays true for the whole load and goes false when the block ends, which
            // also clears IsPartiallyLoaded.
            using (new ShowBusy(this.WindowId, show => IsLoading = show))
            {
                await GetAndDisplayContents(token);
            }
        }

        private async Task GetAndDisplayContents(CancellationToken token)
        {
            void PartialHandleObjectsArrived(IEnumerable<IWorkstationObject> list)
            {
                // Batches that arrive after cancellation, and null or empty batches, are skipped.
                // Every accepted batch is appended and marks the view as partially loaded.
                if (!token.IsCancellationRequested && list != null && list.Count() > 0)
                {
                    InsertNewDataObjects(list.ToList());
                    IsPartiallyLoaded = true;
                }
            }

            // The projects are the environment's child containers. The list is null if the source
            // does not belong to a REST environment.
            List<RestProject> restProjects = (SourceObject?.Project?.Environment as RestEnvironment)?.ChildrenContainers.Select(x => x.Project as RestProject).ToList();

            // Results arrive in batches through PartialHandleObjectsArrived and errors through
            // ErrorCallbackForBrowsing, so nothing is returned here.
            await _recommendationService.GetRecommendations(this.SourceObject as RestObject, restProjects,
                PartialHandleObjectsArrived, ErrorCallbackForBrowsing, token);

            if (token.IsCancellationRequested)
            {
                _logger.DebugFormat("Navigation to Recommendations in Dossiers canceled");
            }
        }

        private void ErrorCallbackForBrowsing(AggregateException exceptions)
        {
            _logger.ErrorFormat("{0} exceptions caught while trying to get the browsing objects for Recommendations.", exceptions, exceptions.InnerExceptions.Count);
            // Marks the recommendations as failed so the view can show it.
            IsGetRecommendationsSuccessful = false;
        }

        private void InsertNewDataObjects(List<IWorkstationObject> dataObjects)
        {
            // Returns early on an empty batch, so the filter is not re-read.
            if (dataObjects.IsEmpty()) return;
            // The display filter is read again from the status data on every batch; a null there
            // falls back to accept-all.
            CanRecommendationsBeDisplayedPredicate = _defaultObjectPropertiesStatusData?.CanBeDisplayedPredicate;
            var filteredDataObjects = dataObjects.Where(x => CanRecommendationsBeDisplayedPredicate.Invoke(x));
            // Only objects passing the filter are wrapped and appended. For example, a batch of
            // five where two are rejected adds three rows.
            BrowsingDataObjects?.AddItems(filteredDataObjects.Select(p => new WidgetCollectionDataItem<IWorkstationObject>(p)));
        }

        #endregion

        /// <summary>
        /// Gets or sets the vldb summary.
        /// </summary>
        /// <value>
        /// The vldb summary.
        /// </value>
        public VLDBSummaryViewModel VLDBSummary
        {
            get => _VLDBSummary;
            set
            {
                if (_VLDBSummary != value)
                {
                    // Only a non-null old value is unsubscribed. The new one is then watched, so a
                    // change to IsVLDBModified re-evaluates the apply command.
                    if (_VLDBSummary != null)
                    {
                        PropertyChangedEventManager.RemoveHandler(source: _VLDBSummary, handler: HandleViewModelPropertyChanged, propertyName: nameof(VLDBSummary.IsVLDBModified));
                    }

                    _VLDBSummary = value;

                    if (value != null)
                    {
                        PropertyChangedEventManager.AddHandler(_VLDBSummary, HandleViewModelPropertyChanged, nameof(VLDBSummary.IsVLDBModified));
                    }

                    RaisePropertyChanged(nameof(ObjectPropertiesViewModel.VLDBSummary));
                }
            }
        }
        /// <summary>
        /// Makes repeated Dispose calls no-ops.
        /// </summary>
        private bool _disposedValue = false; // To detect redundant calls
        private VLDBSummaryViewModel _VLDBSummary;

        #region Implement IDisposable interface

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDispose)
        {
            // Releases the cancellation helper and the search view model once; isDispose does not
            // change what is released.
            if (_disposedValue == false)
            {
                _cancellationTokenHelper.Dispose();
                _objectSearch.Dispose();
                _disposedValue = true;
            }
        } 
        #endregion
    }
}
