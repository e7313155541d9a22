/*
 * Drives a dialog for editing access control lists on the attributes and metrics of one dataset.
 * Initialize loads the dataset definition from the REST service into a filterable view, and
 * selecting an item fetches its ACL if it is missing and hands it to the embedded
 * ACLManagementViewModel. The search box calls back into Search to look up users and groups, and a
 * picked result is added as a new trustee. Apply sends each modified ACL to the server, reports
 * failures in a message box and closes the window only when every update succeeds. RestDataset
 * must be set before Initialize, since loading, fetching, searching and applying each return early
 * without it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Widgets;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Implements IObjectSearchProvider so the ObjectSearchViewModel it creates can run searches
    /// through Search, and IDisposable so that search view model is disposed with it.
    /// </summary>
    public class ObjectSecurityAccessViewModel : WorkstationViewModelBase, IObjectSearchProvider, IDisposable
    {
        #region Fields and Properties

        private IAPIDataServiceActions _apiDataServiceActions;
        private IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        private readonly ILocalizedConstantsService _localizedConstantsService;

        private Workstation.Model.DTO.DatasetDTO _dataset;
        /// <summary>
        /// Its Project supplies the environment and project passed to every REST call made here.
        /// </summary>
        public Workstation.Model.Domain.RestServer.RestDataset RestDataset { get; set; }

        /// <summary>
        /// Holds the definition returned by GetDatasetDefinition; the private setter raises a
        /// change only when the reference differs.
        /// </summary>
        public Workstation.Model.DTO.DatasetDTO Dataset
        {
            get => _dataset;

            private set
            {
                if(_dataset != value)
                {
                    _dataset = value;
                    RaisePropertyChanged("Dataset");
                }
            }
        }

        /// <summary>
        /// Options offered by the filter selector, in the order shown.
        /// </summary>
        private List<ObjectFilterOptions> _availableObjects = new List<ObjectFilterOptions> { ObjectFilterOptions.All, ObjectFilterOptions.Attributes, ObjectFilterOptions.Metrics };

        public List<ObjectFilterOptions> AvailableObjectFilters => _availableObjects;

        private ObjectFilterOptions _selectedObjectFilter;

        /// <summary>
        /// Changing the filter swaps the Filter predicate on FilteredObjects and refreshes the
        /// view; before the view exists the value is only stored.
        /// </summary>
        public ObjectFilterOptions SelectedObjectFilter
        {
            get { return _selectedObjectFilter; }

            set
            {
                if(_selectedObjectFilter != value)
                {
                    _selectedObjectFilter = value;

                    if(FilteredObjects != null)
                    {
                        switch(value)
                        {
                            case ObjectFilterOptions.All:
                                // A null Filter lets every item through.
                                FilteredObjects.Filter = null;
                                break;
                            case ObjectFilterOptions.Attributes:
                                FilteredObjects.Filter = x => { return IsTypeMatched(x, ObjectType.Attribute); };
                                break;
                            case ObjectFilterOptions.Metrics:
                                FilteredObjects.Filter = x => { return IsTypeMatched(x, ObjectType.Metric); };
                                break;
                        }

                        // Refresh re-runs the new predicate over the items, which the Filter
                        // assignment alone does not guarantee.
                        FilteredObjects.Refresh();
                    }

                    RaisePropertyChanged();
                    RaisePropertyChanged(() => FilteredObjects);
                }
            }
        }

        /// <summary>
        /// Returns true only for an ObjectACLInfo whose Instance is set and has the given type; any
        /// other item, or one with no Instance, is hidden by the Attribute and Metric filters.
        /// </summary>
        private bool IsTypeMatched(object obj, ObjectType type)
        {
            if(obj is ObjectACLInfo)
            {
                var item = obj as ObjectACLInfo;

                if(item?.Instance != null)
                {
                    return item.Instance.Type == type;
                }
            }

            return false;
        }

        private ListCollectionView _filteredObjects;

        /// <summary>
        /// Its SourceCollection is also what ApplyACLChanges scans, so items hidden by the current
        /// filter are still saved when modified.
        /// </summary>
        public ListCollectionView FilteredObjects
        {
            get
            {
                return _filteredObjects;
            }

            private set
            {
                if(_filteredObjects != value)
                {
                    _filteredObjects = value;
                    RaisePropertyChanged("FilteredObjects");
                }
            }
        }

        private ObjectACLInfo _selectedObject;

        public ObjectACLInfo SelectedObject
        {
            get
            {
                return _selectedObject;
            }

            // A null selection passes the OriginalACL check too, but FillAdditionalInfo ignores a
            // null object.
            set
            {
                if(_selectedObject != value)
                {
                    _selectedObject = value;

                    // No original ACL was found, fill addtional information from REST and populate ACL
                    if(_selectedObject?.OriginalACL == null)
                    {
                        // Not awaited, so the setter returns and the ACL view receives the object
                        // before OriginalACL is filled in.
                        FillAdditionalInfo(_selectedObject).RunAsyncNoAwait();
                    }

                    // Passed on even when null, so clearing the selection also clears the ACL
                    // view.
                    ACLViewModel.AclInfo = _selectedObject;

                    RaisePropertyChanged("SelectedObject");
                }
            }
        }

        // Reference for ACLManagmentWidget data context
        public ACLManagementViewModel ACLViewModel { get; private set; }

        /// <summary>
        /// When an property is selcted for it's metadata to be displayed - any additional information should be retrieved from the REST server
        /// </summary>
        private async Task FillAdditionalInfo(ObjectACLInfo selectedObject)
        {
            // Does nothing when there is no object or no dataset; the fetched ACL replaces
            // OriginalACL, becoming null if the server returns no instance or no ACL.
            if(selectedObject != null && RestDataset != null)
            {
                var projectDTO = RestDataset.Project;
                var env = projectDTO.EnvironmentDTO;
                var project = projectDTO.ProjectDTO;

                // Get the full information from the REST server
                var inst = await _apiDataServiceActions.GetExtraInformation(env, project, selectedObject.Instance);

                // Update ACL from additional information
                selectedObject.OriginalACL = inst?.ACL?.ToList();
            }
        }

        public string ParentWindowId { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// MessengerInstance must be assigned before CreateObjectACLViewModel, which passes it to
        /// the new ACL view model.
        /// </summary>
        public ObjectSecurityAccessViewModel(
            IAPIDataServiceActions apiDataServiceActions,
            IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups,
            IMessenger messenger,
            ILocalizedConstantsService localizedConstantsService)
        {
            _apiDataServiceActions = apiDataServiceActions;
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;

            _localizedConstantsService = localizedConstantsService;

            // Set the MessangerInstance from IO injected IMessenger - this is very important to make the Message passing framework to work
            MessengerInstance = messenger;

            // The search view model gets this instance as its provider, and the weak event manager
            // subscription does not keep this view model alive through the handler.
            _searchViewModel = new ObjectSearchViewModel(this);

            // Handle the change of search object box - so we trigger the change of detail view
            PropertyChangedEventManager.AddHandler(_searchViewModel, HandleSearchResultSelectedPropertyChanged, "SelectedObject");

            // Create ACLManagementViewModel
            ACLViewModel = CreateObjectACLViewModel();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fire-and-forget; callers cannot await the load, and nothing is loaded if RestDataset is
        /// still null.
        /// </summary>
        public void Initialize()
        {
            // Load all objects in the property from dataset
            LoadDatasetDefinition().RunAsyncNoAwait();
        }

        #endregion

        #region Commands

        private RelayCommand _cancelCommand;

        /// <summary>
        /// Closes the Dialog.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                // Created once on first access and reused afterwards.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(Close));
            }
        }

        /// <summary>
        /// Close the window where Security Access view is located at
        /// </summary>
        private void Close()
        {
            // The window id is the messenger token, so only recipients registered for this window
            // receive the Cancel action.
            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId);
        }

        private RelayCommand _applyChangesCommand;

        /// <summary>
        /// Clicks the apply button.
        /// </summary>
        public RelayCommand ApplyChangesCommand
        {
            get
            {
                return _applyChangesCommand ?? (_applyChangesCommand = new RelayCommand(ApplyChangesExecute, ApplyChangesCanExecute));
            }
        }

        /// <summary>
        /// Apply Changes Command can execute when it is not currently in applying changes AND ACL has been modified
        /// </summary>
        private bool ApplyChangesCanExecute()
        {
            // Blocks a second apply while the first is still awaiting the server.
            if(_isApplyingChanges)
            {
                return false;
            }

            return ACLViewModel.IsACLModified;
        }

        private bool _isApplyingChanges = false;

        /// <summary>
        /// The flag is set before the await and cleared after it, so ApplyChangesCanExecute reports
        /// false for the whole round trip.
        /// </summary>
        private async void ApplyChangesExecute()
        {
            _isApplyingChanges = true;

            var result = await ApplyACLChanges();

            _isApplyingChanges = false;

            // On success the window closes; on failure the command is re-queried so the button can
            // be enabled again.
            if(result)
            {
                Close();
            }
            else
            {
                // Keep security access window opened, just enable "apply" button and let user decide what's next
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Apply Changes to ACLs that have changes, returns true if all changes were applied without problems
        /// </summary>
        private async Task<bool> ApplyACLChanges()
        {
            // Each failed update is recorded and the loop goes on. For example, with three
            // modified objects where the second update throws, the first and third are still sent,
            // the message box lists one error and the result is false.
            if(FilteredObjects != null && RestDataset != null)
            {
                StringBuilder sbErrors = new StringBuilder();
                StringBuilder sbDetails = new StringBuilder();

                bool successfulApply = true;

                // Cast is valid because the view is built only from ObjectACLInfo items by
                // LoadDatasetDefinition.
                var objectsWithModifiedACLs = FilteredObjects.SourceCollection.Cast<ObjectACLInfo>().Where(a => a.IsACLModified);

                // With nothing modified the result is true, so the window simply closes.
                if (objectsWithModifiedACLs.IsEmpty<ObjectACLInfo>())
                {
                    return successfulApply;
                }

                var projectDTO = RestDataset.Project;

                // The update uses the environment from Project.Environment, while the fetch calls
                // use Project.EnvironmentDTO directly.
                var env = projectDTO.Environment.EnvironmentDTO;
                var restServerEnv = projectDTO.EnvironmentDTO;
                var project = projectDTO.ProjectDTO;

                foreach(var clsInfo in objectsWithModifiedACLs)
                {
                    // Capture the original ACL so the difference against the updated ACL can be determined
                    var originalACL = clsInfo.OriginalACL?.ToACLDataObjects();

                    // Extract from TrusteeList ACLWidgetDataObject a list of AccessControlListDataObject                    
                    var updateACL = clsInfo.TrusteeList?.Select(p => p.DataItem).ToList();

                    // Each update gets both the original and the edited trustee lists, so the
                    // service receives both sides of the change.
                    var objInstance = clsInfo.Instance;

                    try
                    {
                        var instance = await _apiDataServiceActions.UpdateEVRELORObjectACL(env, project, objInstance, originalACL, updateACL, false);
                    }
                    catch(Model.Exceptions.UpdateNoChangeException)
                    {
                        // If there are no changes in this ACL - just mark as not modified and move on
                        clsInfo.IsACLModified = false;
                    }
                    catch(Exception ex)
                    {
                        // The short message names the object for the dialog text, while the
                        // exception message goes into the separate details shown as additional
                        // information.
                        var message = string.Format(Constants.FAILED_PROPERTIES_UPDATE, objInstance.Name);
                        _logger.Error(message, ex);

                        sbErrors.AppendLine(message);
                        sbDetails.AppendLine(ex.Message);

                        // There was at least one error with save - don't automatically close the windows
                        successfulApply = false;
                    }
                }

                // sbErrors is filled only where successfulApply becomes false, so the two checks
                // go together.
                if(!successfulApply && sbErrors.Length > 0)
                {
                    // The box offers only OK and sends no token, so the dialog stays open
                    // afterwards.
                    CreateMessageBoxMessage message = new CreateMessageBoxMessage(WindowId, sbErrors.ToString(), Constants.ERROR_CAPTION, WorkstationMessageBoxButton.OK, MessageBoxImage.Hand, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK);
                    message.AdditionalInformation = sbDetails.ToString();
                    MessengerInstance.Send(message);
                }

                return successfulApply;
            }

            // Pretend there was no ACL to update - so Security Access view will close
            return true;
        }

        #endregion

        #region Search Object Functionality

        /// <summary>
        /// Attributes come first, each group sorted by name; attributes B and A with metric C give
        /// A, B, C.
        /// </summary>
        private async Task LoadDatasetDefinition()
        {
            if (RestDataset == null)
                return;

            List<ObjectACLInfo> allObjects = new List<ObjectACLInfo>();

            var projectDTO = RestDataset.Project;
            var env = projectDTO.EnvironmentDTO;
            var project = projectDTO.ProjectDTO;

            var dataset = await _apiDataServiceActions.GetDatasetDefinition(env, project, RestDataset.Id);

            // Assigned before the null check, so a null result clears any earlier definition while
            // leaving the previous view in place.
            Dataset = dataset;

            if (Dataset == null)
                return;

            Dataset.Attributes.OrderBy(a => a.Name).ForEach(a => allObjects.Add(new ObjectACLInfo(a)));

            Dataset.Metrics.OrderBy(m => m.Name).ForEach(m => allObjects.Add(new ObjectACLInfo(m)));

            // The new view replaces any earlier one and starts with no Filter, whatever
            // SelectedObjectFilter currently holds.
            FilteredObjects = new ListCollectionView(allObjects);
        }

        /// <summary>
        /// Raises a change on every set, with no equality check; Search toggles it through the
        /// ShowBusy callback.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
            private set { _isSearching = value; RaisePropertyChanged("IsSearching"); }
        }

        private ObjectSearchViewModel _searchViewModel;
        /// <summary>
        /// Forwards the search view model's focus command so the view can bind to it directly.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand SearchBoxFocusCommand => SearchViewModel.FocusCommand;
        private bool _isSearching;


        /// <summary>
        /// Moves the selection handler from the old search view model to the new one, so only the
        /// current one can add trustees.
        /// </summary>
        public ObjectSearchViewModel SearchViewModel
        {
            get
            {
                return _searchViewModel;
            }

            set
            {
                if (_searchViewModel != value)
                {
                    PropertyChangedEventManager.RemoveHandler(_searchViewModel, HandleSearchResultSelectedPropertyChanged, "SelectedObject");

                    _searchViewModel = value;

                    // Handle the change of search object box - so we trigger the change of detail view
                    PropertyChangedEventManager.AddHandler(_searchViewModel, HandleSearchResultSelectedPropertyChanged, "SelectedObject");

                    RaisePropertyChanged("SearchViewModel");
                }
            }
        }

        // run search by name over users and user groups
        public async Task<IEnumerable<EVRELORObjectDTO>> Search(string keyword, System.Threading.CancellationToken cancelToken)
        {
            // The ShowBusy scope switches IsSearching through its callback while the lookup runs.
            using (new ShowBusy(WindowId, (show) => IsSearching = show))
            {
                var projectDTO = RestDataset?.Project;

                // perform name search
                if (projectDTO != null)
                {
                    // ConfigureAwait(false) lets the rest of the method, including leaving the
                    // ShowBusy scope, resume off the UI thread.
                    var result = await _apiUserGroupsServiceLookups.SearchUsersAndUserGroupsByName(projectDTO.EnvironmentDTO, keyword, Model.Enums.SearchPattern.ContainsAnyWord, cancelToken).ConfigureAwait(false);

                    // A cancelled search, like a missing project, falls through to the empty list.
                    if (!cancelToken.IsCancellationRequested)
                        return result;
                }
            }

            return new List<EVRELORObjectDTO>();
        }

        /// <summary>
        /// Each user or group picked in the search box is added as a new trustee to the ACL
        /// currently shown; a selection cleared to null is ignored.
        /// </summary>
        private void HandleSearchResultSelectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedObject"))
            {
                if (SearchViewModel?.SelectedObject != null)
                {
                    ACLViewModel?.AddNewTrusteeCommand.Execute(SearchViewModel.SelectedObject);
                }
            }
        }

        #endregion

        #region IDisposable Support
        private bool _disposedValue = false; // To detect redundant calls

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the first call disposes the search view model; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool isDispose)
        {
            if(!_disposedValue)
            {
                _searchViewModel.Dispose();

                _disposedValue = true;
            }
        }

        #endregion

        #region Properties within Object Detail

        private ACLManagementViewModel CreateObjectACLViewModel()
        {
            // WindowId is copied once here, so the ACL view model keeps the value it held when the
            // constructor ran.
            var newACLViewModel = new ACLManagementViewModel(MessengerInstance, _apiDataServiceActions, _localizedConstantsService) { WindowId = WindowId };

            // Catch the apply can execute event change
            PropertyChangedEventManager.AddHandler(newACLViewModel, HandleACLPropertyChanged, nameof(ACLManagementViewModel.IsACLModified));

            return newACLViewModel;
        }

        /// <summary>
        /// Any change of IsACLModified makes the apply button re-query ApplyChangesCanExecute.
        /// </summary>
        private void HandleACLPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplyChangesCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
