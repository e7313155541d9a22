/*
 * Edits an object's access control list and, for a dataset target, each trustee's row-level
 * security filter. Trustees live in AclInfo.TrusteeList, and both the ACLChanged event and the add
 * and delete commands set IsACLModified. SetRowLevelFilterTarget must run before the filter
 * commands are useful: it clears the cached task instance and cube definitions, then in the
 * background checks that the dataset allows filtering and loads filter views keyed by trustee id
 * into _filterViews. Saving a filter calls the API first, then updates _filterViews and the
 * trustee's flag. The error handler given to the background fetches shows an error and turns
 * row-level filter editing off.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.ACL;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Constants = Workstation.Utils.Constants;
using TaskExtensions = Workstation.ViewModel.Extensions.TaskExtensions;

#endregion

namespace Workstation.ViewModel.Widgets
{
    /// <summary>
    /// View model shared by the ACL widget; it also talks to the REST service through
    /// IAPIDataServiceActions for row-level filter views.
    /// </summary>
    public class ACLManagementViewModel : WorkstationViewModelBase
    {
        #region Field

        /// <summary>
        /// Built on first read of OptionalACLGroups and reused afterwards.
        /// </summary>
        private List<WidgetCollectionDataItem<AccessControlGroup>> _optionalACLGroups;
        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// Holds the instance whose ACLChanged event is subscribed; replace it only through
        /// SetACLInfo so the handler moves with it.
        /// </summary>
        private ObjectACLInfo _aclInfo;
        private bool _isACLModified;

        private RelayCommand<EVRELORObjectDTO> _addNewTrusteeCommand;
        private RelayCommand<AccessControlListDataObject> _deleteTrusteeCommand;

        #region RowLevelSecurityFilter
        /// <summary>
        /// Dataset whose row-level filters are edited; stays null until SetRowLevelFilterTarget is
        /// called.
        /// </summary>
        private RestDataset _restDataset;

        private ProjectDTO _projectDTO;
        private EnvironmentDTO _environmentDTO;

        private bool _canModifyRowLevelFilter;
        /// <summary>
        /// Filter views keyed by trustee id; null until ResetRowLevelFilterInfo loads them, and
        /// RefreshRowLevelFilterInfo throws while it is still null.
        /// </summary>
        private Dictionary<string, RowLevelFilterDTO> _filterViews;

        private RelayCommand<AccessControlListDataObject> _removeRowLevelFilterCommand;
        private RelayCommand<AccessControlListDataObject> _modifyTrusteeRowLevelFilterCommand;
        private bool _securityFiltersChanged;
        /// <summary>
        /// Cube attributes cached per target and shared by IsValidToApplyFilter and
        /// GetDatasetAttributes, so the service is called once per target.
        /// </summary>
        private JsonDataDTO<CubeDefinitionDTO> _datasetDefinitions;
        /// <summary>
        /// Cached task instance, cleared by SetRowLevelFilterTarget together with
        /// _datasetDefinitions.
        /// </summary>
        private DatasetInstanceTaskDTO _datasetTaskInstance;

        #endregion

        #endregion

        #region Constructor


        /// <summary>
        /// Starts with a fresh ObjectACLInfo through SetACLInfo, which subscribes ACLChanged
        /// without raising a property change.
        /// </summary>
        public ACLManagementViewModel(IMessenger messenger, 
            IAPIDataServiceActions apiDataServiceActions,
            ILocalizedConstantsService localizedConstantsService)
        {
            _localizedConstantsService = localizedConstantsService;
            MessengerInstance = messenger;

            _apiDataServiceActions = apiDataServiceActions;
           
            //Only change the object granularity information.
            SetACLInfo(new ObjectACLInfo(null));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Five groups, each marked not selectable.
        /// </summary>
        public List<WidgetCollectionDataItem<AccessControlGroup>> OptionalACLGroups => _optionalACLGroups ?? (_optionalACLGroups = new List<WidgetCollectionDataItem<AccessControlGroup>>()
            {
                new WidgetCollectionDataItem<AccessControlGroup>(AccessControlGroup.Default){IsSelectable = false},
                new WidgetCollectionDataItem<AccessControlGroup>(AccessControlGroup.FullControl){IsSelectable = false},               
                new WidgetCollectionDataItem<AccessControlGroup>(AccessControlGroup.View){IsSelectable = false},
                new WidgetCollectionDataItem<AccessControlGroup>(AccessControlGroup.Modify){IsSelectable = false},
                new WidgetCollectionDataItem<AccessControlGroup>(AccessControlGroup.Deny){IsSelectable = false}
            });

        public ObjectACLInfo AclInfo
        {
            get => _aclInfo;
            set
            {
                // SetACLInfo first detaches the handler from the old instance, so a replaced
                // ObjectACLInfo can no longer set IsACLModified.
                SetACLInfo(value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a single handler even when the same instance is
        /// assigned twice.
        /// </summary>
        private void SetACLInfo(ObjectACLInfo value)
        {
            if (_aclInfo != null)
            {
                _aclInfo.ACLChanged -= OnACLChanged;
            }

            _aclInfo = value;
            if (_aclInfo != null)
            {
                _aclInfo.ACLChanged += OnACLChanged;
            }
        }

        /// <summary>
        /// Any change reported by the current ObjectACLInfo marks the view model modified; nothing
        /// here resets the flag to false.
        /// </summary>
        void OnACLChanged(object sender, EventArgs e)
        {
            IsACLModified = true;
        }

        public virtual bool IsACLModified
        {
            get => _isACLModified;
            set
            {
                // Raises PropertyChanged only on a real change, so repeated trustee edits do not
                // notify bindings again.
                if (_isACLModified != value)
                {
                    _isACLModified = value;
                    RaisePropertyChanged();
                }
            }
        }

        #endregion

        #region Operation

        /// <summary>
        /// Matches by Equals on the data object, while the other lookups in this class compare only
        /// Id.
        /// </summary>
        protected WidgetCollectionDataItem<AccessControlListDataObject> FindItem(AccessControlListDataObject aclDataObject)
        {
            return AclInfo?.TrusteeList?.FirstOrDefault(p => p.DataItem.Equals(aclDataObject));            
        }

        private AccessControlListDataObject GenerateNewACLDataObject(EVRELORObjectDTO userOrGroup, AccessControlGroup aclGroup)
        {
            // Repeats the check in AddNewTrusteeCanExecute; an invalid trustee shows an error
            // popup and yields null instead of throwing.
            if (userOrGroup == null || userOrGroup.Type != Model.ObjectType.User ||
                (userOrGroup.Subtype != ObjectSubtype.User && userOrGroup.Subtype != ObjectSubtype.Group))
            {
                var ex = new ArgumentException(Constants.INVALID_USER_OR_GROUP, nameof(userOrGroup));
                MessageBoxHelpers.PopupErrorMessage(ex, Constants.FAILED_TO_ADD_TRUSTEE, WindowId, MessengerInstance);
                return null;
            }

            // The trustee type is a direct cast of the subtype, so the numeric values of the User
            // and Group members must match across both enums.
            return new AccessControlListDataObject
            {
                Id = userOrGroup.Id,
                TrusteeName = userOrGroup.Name,
                TrusteeType = (TrusteeType)userOrGroup.Subtype,
                ACLGroup = aclGroup
            };
        }

        private bool AddNewTrusteeCanExecute(EVRELORObjectDTO newTrusteeDTO)
        {
            if (newTrusteeDTO == null || newTrusteeDTO.Type != Model.ObjectType.User ||
                (newTrusteeDTO.Subtype != ObjectSubtype.User && newTrusteeDTO.Subtype != ObjectSubtype.Group))
            {
                return false;
            }

            // A trustee whose Id is already in the list cannot be added a second time.
            if (AclInfo?.TrusteeList != null && AclInfo.TrusteeList.Any(u => u.DataItem.Id == newTrusteeDTO.Id))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Commands

        public RelayCommand<EVRELORObjectDTO> AddNewTrusteeCommand =>
           _addNewTrusteeCommand ??
           (_addNewTrusteeCommand = new RelayCommand<EVRELORObjectDTO>(
                newTrusteeDTO =>
                {
                    // New trustees start in the View group.
                    var newTrustee = GenerateNewACLDataObject(newTrusteeDTO, AccessControlGroup.View);
                    if (newTrustee != null)
                    {
                        // Creates the collection when AclInfo has none and assigns it back, so the
                        // first trustee still reaches AclInfo.
                        var trusteeList = AclInfo.TrusteeList ?? new ObservableCollection<WidgetCollectionDataItem<AccessControlListDataObject>>();
                        trusteeList.Add(new WidgetCollectionDataItem<AccessControlListDataObject>(newTrustee));

                        AclInfo.TrusteeList = trusteeList;

                        // First cannot fail here because the trustee with this Id was just added,
                        // and the duplicate check keeps the Id unique.
                        AclInfo.TrusteeList.First(p => p.DataItem.Id == newTrustee.Id).IsSelected = true;

                        // Set directly because changing the list this way may not raise
                        // ACLChanged; the row-level filter of the new trustee is then fetched in
                        // the background.
                        IsACLModified = true;

                        //Fetch the information of row level filter asynchronously and sync back
                        TaskExtensions.RunAsyncNoAwait(AddRowLevelFilterInfo(newTrustee), CatchFetchFilterException);
                    }
                },
                AddNewTrusteeCanExecute));

        public RelayCommand<AccessControlListDataObject> DeleteTrusteeCommand =>
           _deleteTrusteeCommand ??
           (_deleteTrusteeCommand = new RelayCommand<AccessControlListDataObject>(
                item =>
                {
                    if (AclInfo?.TrusteeList != null)
                    {
                        // Looks the entry up by Id; when no entry matches, FirstOrDefault yields
                        // null and nothing is removed, yet both flags are still set.
                        AclInfo.TrusteeList.Remove(AclInfo.TrusteeList.FirstOrDefault(p => p.DataItem.Id == item.Id));
                        AclInfo.IsACLModified = true;
                        IsACLModified = true;
                    }
                }));

        #endregion

        #region RowLevelSecurityFilter

        /// <summary>
        /// Chooses the dataset whose filters are edited; the cached instance and definitions are
        /// cleared first so data from a previous target is never reused.
        /// </summary>
        public void SetRowLevelFilterTarget(RestDataset restDataset)
        {
            _datasetTaskInstance = null;
            _datasetDefinitions = null;
            _restDataset = restDataset;

            var project = _restDataset?.Project;
            if (project == null)
            {
                _logger.Debug(@"The target is not valid to fetch row level filter. Skip it.");
                return;
            }

            _environmentDTO = project.EnvironmentDTO;
            _projectDTO = project.ProjectDTO;
           
            // Without a service the flag keeps its previous value and no fetch starts.
            if (_apiDataServiceActions == null) return;

            CanModifyRowLevelFilter = _restDataset.CanApplyRowLevelFilter();
            if (CanModifyRowLevelFilter)
            {
                // The fetch runs without being awaited, so the method returns before _filterViews
                // is loaded.
                TaskExtensions.RunAsyncNoAwait(ResetRowLevelFilterInfo(), CatchFetchFilterException);
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool CanModifyRowLevelFilter
        {
            get => _canModifyRowLevelFilter;
            set
            {
                _canModifyRowLevelFilter = value; 
                RaisePropertyChanged();
            }
        }

       
        /// <summary>
        /// Error handler for both background filter fetches; besides showing the error it turns
        /// filter editing off for the current target.
        /// </summary>
        private void CatchFetchFilterException(Exception exception)
        {
            _logger.Error("Try to get row level filter info but failed. Disable the row level security filter!", exception);
            var title = string.Format(_localizedConstantsService.Fetch_Row_Filter_Failed, _restDataset?.Name);
            MessageBoxHelpers.PopupErrorMessage(exception, title, WindowId, MessengerInstance);

            //If failed, disable the row level filter
            CanModifyRowLevelFilter = false;
        }

        #region fetch and set filter view information 

        /// <summary>
        /// Loads the task instance, asks the server whether filtering is allowed (shown modally),
        /// then replaces _filterViews and recomputes the flag of every trustee.
        /// </summary>
        private async Task ResetRowLevelFilterInfo()
        {
            //Refresh the information of trustee
            var id = _restDataset.Id;
            var datasetTask =  await GetDatasetTaskInstance(id);
            // When filtering is not allowed, editing is switched off and the filter views are left
            // as they were.
            if (!await TaskExtensions.RunModal(IsValidToApplyFilter(datasetTask), WindowId, MessengerInstance))
            {
                CanModifyRowLevelFilter = false;

                return;
            }

            var filterViewDTO = await _apiDataServiceActions.GetSecurityFilterView(_environmentDTO, _projectDTO, id);
            _filterViews = filterViewDTO.Views;

            // A trustee whose stored filter is empty counts as having no filter applied.
            AclInfo?.TrusteeList?.Select(item => item.DataItem)?.ForEach(acl => acl.IsRowLevelFilterApplied = IsRowLevelFilterExisting(acl.Id, _filterViews));
            RemoveRowLevelFilterCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs after a trustee is added; it merges that trustee's view only when _filterViews has
        /// already been loaded and the response contains the trustee's id.
        /// </summary>
        private async Task AddRowLevelFilterInfo(AccessControlListDataObject newTrustee)
        {
            if (!CanModifyRowLevelFilter) return;

     
            var id = _restDataset.Id;
            var filterViewDTO = await _apiDataServiceActions.GetSecurityFilterView(_environmentDTO, _projectDTO, id, newTrustee.Id);
            if (_filterViews != null && filterViewDTO != null)
            {
                if (filterViewDTO.Views?.ContainsKey(newTrustee.Id) == true)
                {
                    _filterViews[newTrustee.Id] = filterViewDTO.Views[newTrustee.Id];
                    newTrustee.IsRowLevelFilterApplied = true;
                    RemoveRowLevelFilterCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// For example, with filterViews holding trustee "a" mapped to an empty filter, "a" gives
        /// false, as does a trustee id that is missing from the map.
        /// </summary>
        private static bool IsRowLevelFilterExisting(string trusteeId, Dictionary<string, RowLevelFilterDTO> filterViews)
        {
            return filterViews != null && filterViews.ContainsKey(trusteeId) && !filterViews[trusteeId].IsEmpty();
        }

        #endregion

        //Clear the criteria
        public RelayCommand<AccessControlListDataObject> RemoveRowLevelFilterCommand =>
            _removeRowLevelFilterCommand ??
            (_removeRowLevelFilterCommand = new RelayCommand<AccessControlListDataObject>(
                 async acl => await SaveChangedFilterView(null, acl),
                acl => acl?.IsRowLevelFilterApplied ?? false));

        
        /// <summary>
        /// Enabled whenever editing is allowed, including for trustees without a filter yet, who
        /// then start from an empty filter.
        /// </summary>
        public RelayCommand<AccessControlListDataObject> ModifyTrusteeRowLevelFilterCommand =>
          _modifyTrusteeRowLevelFilterCommand ??
          (_modifyTrusteeRowLevelFilterCommand = new RelayCommand<AccessControlListDataObject>(
                async acl => await BeginModifyTrusteeRowLevelFilter(acl),
                acl => CanModifyRowLevelFilter));

        /// <summary>
        /// Loads the trustee's current filter and the dataset definition, then asks for the editor
        /// through a message whose callback saves the edited expression.
        /// </summary>
        private async Task BeginModifyTrusteeRowLevelFilter(AccessControlListDataObject acl)
        {
            try
            {
                var userId = acl.Id;
                var filter = GetRowLevelFilter(userId);
                // The definition comes from the cache when available, otherwise from the service
                // while a modal state is shown.
                var datasetDef = await TaskExtensions.RunModal(GetDatasetDefinition(), WindowId, MessengerInstance);
                //After set the atrribute form expression, send the message back to save
                Action<string> settingCallback = async (expression) => await SaveChangedFilterView(expression, acl);
                // The callback captures this acl, so the save goes to the trustee chosen when the
                // editor was opened.
                var message = new CreateRowLevelFilterEditorMessage(filter, datasetDef, _restDataset, settingCallback)
                {
                    ParentWindowId = WindowId
                };
                MessengerInstance.Send(message);
            }
            catch (Exception exception)
            {
                var title = string.Format(_localizedConstantsService.Fetch_Row_Filter_Failed, acl?.TrusteeName);
                MessageBoxHelpers.PopupErrorMessage(exception, title, WindowId, MessengerInstance);
            }
        }


        /// <summary>
        /// A null or empty expression, as the remove command passes, stores an empty filter for the
        /// trustee.
        /// </summary>
        private async Task SaveChangedFilterView(string filterExpression, AccessControlListDataObject acl)
        {
            try
            {
                // If the expression is null or empty, just create a empty one
                var userId = acl.Id;
                var newFilterDTO = RowLevelFilterDTO.Empty;
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    var rowFilter = new
                    {
                        expression = new RowLevelFilterDTO()
                    };

                    // The expression must be a JSON object with an "expression" property, for
                    // example {"expression": {...}}; any other properties are ignored.
                    rowFilter = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(filterExpression, rowFilter);
                    if (rowFilter.expression != null)
                    {
                        // Data is then filled with the JSON of the filter itself, serialized while
                        // Data still holds its deserialized value.
                        newFilterDTO = rowFilter.expression;

                        //Serialize the data information
                        newFilterDTO.Data = Newtonsoft.Json.JsonConvert.SerializeObject(newFilterDTO);
                    }
                }


                // The server is updated before local state, so a failure here leaves _filterViews
                // and the trustee's icon unchanged and shows an update error.
                await _apiDataServiceActions.UpdateSecurityFilterView(_environmentDTO, _projectDTO, _restDataset.Id, userId, newFilterDTO);

                //We should refresh the filter
            RefreshRowLevelFilterInfo(userId, newFilterDTO);
               

                //The security filter was changed, record the change
                SecurityFiltersChanged = true;
            }
            catch (Exception exception)
            {
                var title = string.Format(_localizedConstantsService.Update_Row_Filter_Failed, acl?.TrusteeName);
                MessageBoxHelpers.PopupErrorMessage(exception, title, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Records that at least one filter was saved; nothing here sets it back to false.
        /// </summary>
        public bool SecurityFiltersChanged
        {
            get => _securityFiltersChanged;
            set
            {
                if (_securityFiltersChanged != value)
                {
                    _securityFiltersChanged = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mirrors a saved filter locally; when called from SaveChangedFilterView, its exception is
        /// caught there and shown as an update failure.
        /// </summary>
        private void RefreshRowLevelFilterInfo(string trusteeId, RowLevelFilterDTO newFilterDTO)
        {
            if (_filterViews == null)
            {
                throw new InvalidOperationException("We should refresh row level filter after the filter view was fetched!");
            }

            _filterViews[trusteeId] = newFilterDTO;
            var itemInfo = AclInfo?.TrusteeList?.FirstOrDefault(item => item.DataItem.Id == trusteeId);
            if (itemInfo != null)
            {
                //when the user is the trustee we need to set the icon
                itemInfo.DataItem.IsRowLevelFilterApplied = !newFilterDTO.IsEmpty();
                RemoveRowLevelFilterCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Returns the loaded view for the trustee, or an empty filter when the trustee id is null
        /// or has no entry.
        /// </summary>
        private RowLevelFilterDTO GetRowLevelFilter(string selectedTrustee)
        {
            if (selectedTrustee != null && _filterViews?.ContainsKey(selectedTrustee) == true)
            {
                return _filterViews[selectedTrustee];
            }

            //Empty filter is specifiy the Everyone as the trustee
            return RowLevelFilterDTO.Empty;
        }


        /// <summary>
        /// Both steps use the caches, so repeated edits on the same target reach the service only
        /// once.
        /// </summary>
        private async Task<string> GetDatasetDefinition()
        {
            var datasetId = _restDataset.Id;
            var instance =  await GetDatasetTaskInstance(datasetId); 
            
            return await GetDatasetAttributes(instance);
        }

        /// <summary>
        /// Any instance passed after the first call is ignored because the cached definitions are
        /// returned instead.
        /// </summary>
        private async Task<string> GetDatasetAttributes(DatasetInstanceTaskDTO instance)
        {
            if (_datasetDefinitions == null)
            {
                _datasetDefinitions = await _apiDataServiceActions.GetCubeAttributes(_environmentDTO, _projectDTO, instance);
            }

            return _datasetDefinitions.Data;
        }

        /// <summary>
        /// Fills the same cache as GetDatasetAttributes, so a later editor open reuses this
        /// response.
        /// </summary>
        private async Task<bool> IsValidToApplyFilter(DatasetInstanceTaskDTO instance)
        {
            if (_datasetDefinitions == null)
            {
                _datasetDefinitions = await _apiDataServiceActions.GetCubeAttributes(_environmentDTO, _projectDTO, instance);
            }

            // Read from the instance part of the cube attributes response.
            return _datasetDefinitions.Instance.CanApplyFilter;
        }

        /// <summary>
        /// Fetched once per target and kept until SetRowLevelFilterTarget clears it.
        /// </summary>
        private async Task<DatasetInstanceTaskDTO> GetDatasetTaskInstance(string datasetId)
        {
            if (_datasetTaskInstance == null)
            {
                _datasetTaskInstance = await _apiDataServiceActions.GetDatasetTaskInstance(_environmentDTO, _projectDTO, datasetId);
            }

            return _datasetTaskInstance;
        }
        #endregion
    }
}
