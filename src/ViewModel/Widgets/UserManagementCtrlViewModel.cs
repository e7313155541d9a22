/*
 * Drives the user-management panel. An environment picker sets SelectedEnvironment, and together
 * with SelectedOption that decides what RefreshBrowsingDataObjects loads: a flat list of users or
 * security roles into BrowsingDataObjects, or a tree of top-level groups into UsersAndGroups.
 * Search text arrives as SearchBy status messages and is applied as a view filter over whichever
 * collection is current. Delete requests arrive on the WindowId channel, are confirmed in a popup,
 * run against the user-management service and are broadcast as UserManagementDataOperationMessage.
 * SyncWorkStationObjectOperation receives those messages too and reloads when a change touches the
 * shown list. Initialize must run once WindowId is set, since each window-scoped registration
 * captures the id at that moment.
 */
using Common.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using static Workstation.Utils.Extensions.ObjectCheckerExtensions;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.Widgets.TreeView;

namespace Workstation.ViewModel.Widgets
{
    public class UserManagementCtrlViewModel : WorkstationViewModelBase, IDisposable
    {
        #region Private Fields
        private readonly IUserManagementService _userManagementService;
        /// <summary>
        /// Per-instance key handed to each ShowBusy scope below.
        /// </summary>
        private readonly string _uniqueId = Guid.NewGuid().ToString();
        /// <summary>
        /// Supplies the MutexCancellationToken passed to every refresh; released in Dispose(bool).
        /// </summary>
        private CancellationTokenHelper _cancellationTokenHelper;
        private ILocalizedConstantsService _localizedConstantsService;

        private RestEnvironment _selectedEnvironment;
        private UserManagementOption _selectedOption;

        private ListCollectionView _usersAndGroups;
        private UserOrGroupTreeViewModel _selectedUserOrGroup;

        private ListCollectionView _browsingDataObjects;
        /// <summary>
        /// Key is the search text and Value its options; a null or empty key means no search is
        /// active, which is what ClearSearchValue checks.
        /// </summary>
        private KeyValuePair<string, SearchOptions> _searchValue;

        private bool _isLoading;
        private string _loadingError = string.Empty;
        #endregion

        #region Binding properties
        /// <summary>
        /// The three entries match the three cases handled by RefreshBrowsingDataObjects,
        /// ExecuteSearch and UnselectAll.
        /// </summary>
        public List<UserManagementOption> UserManagementOptions { get; } = new List<UserManagementOption>
        {
            UserManagementOption.AllUsers,
            UserManagementOption.AllGroups,
            UserManagementOption.AllSecurityRoles
        };

        public EnvironmentSelectorViewModel<RestEnvironment> EnvironmentSelectorVM { get; private set; }
        public IMenuItemViewModel ContextMenuViewModel { get; set; }

        public RestEnvironment SelectedEnvironment
        {
            get => _selectedEnvironment;
            set
            {
                // Selecting the same environment again is a no-op, so search is not cleared and
                // nothing reloads.
                if (SelectedEnvironment == value)
                {
                    return;
                }

                _selectedEnvironment = value;
                RaisePropertyChanged();
                // The three create commands evaluate CanExecute against SelectedEnvironment, so
                // they are re-queried on every change, including a change to null.
                CreateUserCommand.RaiseCanExecuteChanged();
                CreateUserGroupCommand.RaiseCanExecuteChanged();
                CreateSecurityRoleCommand.RaiseCanExecuteChanged();

                // A null environment leaves the current lists as they are; only a real environment
                // resets search, switches to groups and reloads.
                if (SelectedEnvironment != null)
                {
                    ClearSearchValue();
                    // Written to the field rather than through SelectedOption, whose setter would
                    // start a second refresh; the notification is raised by hand and a single
                    // refresh follows.
                    _selectedOption = UserManagementOption.AllGroups;
                    RaisePropertyChanged(nameof(SelectedOption));
                    // Fire-and-forget: load failures surface through LoadingError inside
                    // RefreshBrowsingDataObjects, not here.
                    RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                }
            }
        }

        public UserManagementOption SelectedOption
        {
            get => _selectedOption;
            set
            {
                if (_selectedOption == value)
                {
                    return;
                }

                // Search is cleared while the old option is still set, so the resulting
                // ExecuteSearch filters the old collection; the new option then reloads from
                // scratch.
                ClearSearchValue();
                _selectedOption = value;
                RaisePropertyChanged();
                RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
            }
        }

        public ListCollectionView UsersAndGroups
        {
            // Lazily creates an empty view, so readers never get null even after the setter stores
            // null.
            get => _usersAndGroups ?? (_usersAndGroups = new ListCollectionView(new List<UserOrGroupTreeViewModel>()));
            set
            {
                if (_usersAndGroups == value)
                {
                    return;
                }

                // Runs before the busy scope because the SelectedUserOrGroup setter ignores every
                // assignment while IsLoading is true.
                UnselectUserOrGroup();

                using (new ShowBusy(_uniqueId, show => { IsLoading = show; }))
                {
                    // FilterObjects returns the view it receives with the current search predicate
                    // attached, or null for null. Assigning null therefore empties the field, and
                    // the getter later hands out a fresh empty view.
                    _usersAndGroups = FilterObjects(SearchValue.Key, SearchValue.Value, value);
                    RaisePropertyChanged();
                }
            }
        }

        public UserOrGroupTreeViewModel SelectedUserOrGroup
        {
            get => _selectedUserOrGroup;
            set
            {
                // While a load is running, selection changes coming from the view are dropped.
                if (IsLoading || _selectedUserOrGroup == value)
                {
                    return;
                }
                _selectedUserOrGroup = value;
                RaisePropertyChanged();
                // Goes only to listeners registered with this window's id; a null selection sends
                // a message carrying a null object.
                MessengerInstance.Send(new BrowsingSelectionChangedMsg(_selectedUserOrGroup?.WorkstationObject), WindowId);
            }
        }

        public ListCollectionView BrowsingDataObjects
        {
            // The lazily created view wraps a List of WidgetCollectionDataItem;
            // RefreshBrowsingDataObjects casts SourceCollection back to that list to clear it.
            get => _browsingDataObjects ?? (_browsingDataObjects = new ListCollectionView(new List<WidgetCollectionDataItem<IWorkstationObject>>()));
            set
            {
                if (_browsingDataObjects == value)
                {
                    return;
                }
                _browsingDataObjects = FilterObjects(SearchValue.Key, SearchValue.Value, value);
                RaisePropertyChanged();
            }
        }

        private List<IWorkstationObject> SelectedObjects
        {
            get
            {
                // Enumerating the view rather than SourceCollection yields only items that pass
                // the current filter, so selected items hidden by a search are left out. The list
                // is rebuilt on every read and is empty, not null, when nothing is selected.
                var selectedItems = BrowsingDataObjects?.Cast<WidgetCollectionDataItem<IWorkstationObject>>();
                return selectedItems?.Where(p => p.IsSelected).Select(p => p.DataItem).ToList();
            }
        }

        public KeyValuePair<string, SearchOptions> SearchValue
        {
            get => _searchValue;
            private set
            {
                // The text and the options must both match for the value to count as unchanged;
                // any difference reapplies the filter.
                if (SearchValue.Key == value.Key && SearchValue.Value == value.Value)
                {
                    return;
                }

                _searchValue = value;
                RaisePropertyChanged();
                // ExecuteSearch reads SelectedOption, so the search lands on whichever collection
                // that option shows.
                ExecuteSearch();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public string LoadingError
        {
            get => _loadingError;
            set
            {
                _loadingError = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand<object> _selectionChangedCommand;

        public RelayCommand<object> SelectionChangedCommand =>
            _selectionChangedCommand ??
            (_selectionChangedCommand = new RelayCommand<object>(selectedCollection =>
            {
                // The parameter is the view's selected-items IList; OfType drops any entry that is
                // not a wrapped IWorkstationObject before the data items are unwrapped.
                var selectedItems = ((System.Collections.IList)selectedCollection).OfType<WidgetCollectionDataItem<IWorkstationObject>>().Select(item => item.DataItem).ToList();
                // Uses the SelectedObjects form of the message, unlike the SelectedUserOrGroup
                // setter, which passes a single object.
                MessengerInstance.Send(new BrowsingSelectionChangedMsg { SelectedObjects = selectedItems }, WindowId);
            }));

        private RelayCommand _createUserCommand;
        public RelayCommand CreateUserCommand =>
            _createUserCommand ??
            (_createUserCommand = new RelayCommand(() =>
            {
                // Sent on the messenger's default channel rather than the WindowId channel;
                // ParentWindowId carries the window instead.
                var createUserMsg = new CreateAdministerUserDialogMessage(null, null) { ParentWindowId = WindowId, SelectedEnvironment = SelectedEnvironment };
                MessengerInstance.Send(createUserMsg);
            }, () => SelectedEnvironment.CanPerformAction(PermissibleActions.CreateUserOrGroup)));

        private RelayCommand _createUserGroupCommand;
        public RelayCommand CreateUserGroupCommand =>
            _createUserGroupCommand ??
            (_createUserGroupCommand = new RelayCommand(() =>
            {
                var createNewUserGroupMsg = new CreateAdministerUserGroupDialogMessage(null, null) { ParentWindowId = WindowId, SelectedEnvironment = SelectedEnvironment };
                MessengerInstance.Send(createNewUserGroupMsg);
            }, () => SelectedEnvironment.CanPerformAction(PermissibleActions.CreateUserOrGroup)));

        private RelayCommand _createSecurityRoleCommand;
        public RelayCommand CreateSecurityRoleCommand =>
            _createSecurityRoleCommand ??
            (_createSecurityRoleCommand = new RelayCommand(() =>
            {
                // Unlike the user and group messages, this one takes the environment through its
                // constructor.
                var createNewSecurityRoleMsg = new CreateNewSecurityRoleWindowMessage(SelectedEnvironment) { ParentWindowId = WindowId };
                MessengerInstance.Send(createNewSecurityRoleMsg);
            }, () => SelectedEnvironment.CanPerformAction(PermissibleActions.CreateSecurityRole)));

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores dependencies and builds the environment selector; nothing is registered or
        /// loaded until Initialize runs.
        /// </summary>
        public UserManagementCtrlViewModel(IUserManagementService userManagementService, ILocalizedConstantsService constantsService, IMessenger messenger)
        {
            _userManagementService = userManagementService;
            MessengerInstance = messenger;
            _localizedConstantsService = constantsService;
            EnvironmentSelectorVM = new EnvironmentSelectorViewModel<RestEnvironment>(MessengerInstance);
            _cancellationTokenHelper = new CancellationTokenHelper();
        }
        #endregion

        public void Initialize(IReadOnlyList<IWorkstationEnvironment> availableEnvironments)
        {
            // PropertyChangedEventManager holds the handler weakly and passes on only SelectedItem
            // changes, so other selector properties do not reset the panel.
            PropertyChangedEventManager.AddHandler(EnvironmentSelectorVM, HandleSelectedEnvironmentChanged, nameof(EnvironmentSelectorViewModel<RestEnvironment>.SelectedItem));
            // Disconnected environments are hidden. Connected ones without ManageUserAndGroup stay
            // visible but cannot be selected, and GetEnvironmentNamePostfix gives them the
            // no-access label.
            EnvironmentSelectorVM.IsDisplayedPredicate = e => e.Status == ConnectionStatus.Connected;
            EnvironmentSelectorVM.IsSelectablePredicate = IsEnvironmentSelectable;
            EnvironmentSelectorVM.NamePostfixDelegate = GetEnvironmentNamePostfix;
            EnvironmentSelectorVM.Initialize(availableEnvironments);

            // These registrations use WindowId as their token, so only messages sent to this
            // window arrive; WindowId must already hold its final value here.
            MessengerInstance.Register<GenericMessage<UserManagementObjectAction>>(this, WindowId, msg =>
            {
                DoUserManagementObjectOperation(msg.Content);
            });

            MessengerInstance.Register<GenericMessage<WorkStationObjectAction>>(this, WindowId, msg =>
            {
                DoWorkStationObjectOperation(msg.Content);
            });

            // The same message is registered three times: with the AllGroups token, the AllUsers
            // token and no token. Messages sent with either token or with none, like the ones this
            // class sends after deletions, all end in SyncWorkStationObjectOperation.
            MessengerInstance.Register<UserManagementDataOperationMessage>(this, (UserManagementOption.AllGroups), SyncWorkStationObjectOperation);
            MessengerInstance.Register<UserManagementDataOperationMessage>(this, (UserManagementOption.AllUsers), SyncWorkStationObjectOperation);
            MessengerInstance.Register<UserManagementDataOperationMessage>(this, SyncWorkStationObjectOperation);
            // Carries SmartFolder switches, refresh requests and search text from the main view to
            // HandleUIChangedMsg.
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
        }

        private bool IsEnvironmentSelectable(RestEnvironment env)
        {
            // A null environment is not selectable because the null-conditional yields a null
            // status.
            return env?.Status == ConnectionStatus.Connected && IsUserManagementAccessible(env);
        }

        private string GetEnvironmentNamePostfix(RestEnvironment env)
        {
            // Returns the no-access label only for connected environments that lack the manage
            // permission; null means no postfix.
            if (env?.Status == ConnectionStatus.Connected && !IsUserManagementAccessible(env))
            {
                return _localizedConstantsService.NoAccessText;
            }

            return null;
        }

        private bool IsUserManagementAccessible(RestEnvironment env)
        {
            return env.CanPerformAction(PermissibleActions.ManageUserAndGroup);
        }

        private void HandleSelectedEnvironmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any null along the chain clears SelectedEnvironment, which re-queries the create
            // commands but keeps the current lists.
            SelectedEnvironment = EnvironmentSelectorVM?.SelectedItem?.DataItem;
        }

        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            // Passes the new id down so the selector's WindowId follows this one.
            EnvironmentSelectorVM.WindowId = WindowId;
        }

        protected override void OnViewModelUnregistered(string windowId)
        {
            // Selector cleanup runs before the base unregistration.
            EnvironmentSelectorVM.Cleanup();
            base.OnViewModelUnregistered(windowId);
        }

        #region SearchValue Logic.

        private void ClearSearchValue()
        {
            // Does nothing when no search is active, so no message is sent for an empty key.
            if (!_searchValue.Key.IsNullOrEmpty())
            {
                // Goes through the property setter so ExecuteSearch reapplies the now-empty filter
                // to the current option.
                SearchValue = new KeyValuePair<string, SearchOptions>(string.Empty, SearchOptions.Default);
                // _searchValue already holds the cleared value here. Sender = this lets
                // HandleUIChangedMsg ignore the echo if the message comes back on this window's
                // channel.
                var initMsg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SearchBy, null, _searchValue)
                {
                    Sender = this,
                    IsTransient = true
                };

                MessengerInstance.Send(initMsg, WindowId);
            }
        }

        private void ExecuteSearch()
        {
            // Filters the field directly and raises the change by hand: FilterObjects returns the
            // same instance, so the property setters would stop at their equality check.
            switch (SelectedOption)
            {
                case UserManagementOption.AllUsers:
                case UserManagementOption.AllSecurityRoles:
                    // UnselectAllObjects walks SourceCollection, so items about to be hidden by
                    // the new filter are deselected as well.
                    UnselectAllObjects();
                    _browsingDataObjects = FilterObjects(_searchValue.Key, _searchValue.Value, _browsingDataObjects);
                    RaisePropertyChanged(() => BrowsingDataObjects);
                    break;
                case UserManagementOption.AllGroups:
                    UnselectUserOrGroup();
                    _usersAndGroups = FilterObjects(SearchValue.Key, SearchValue.Value, _usersAndGroups);
                    RaisePropertyChanged(() => UsersAndGroups);
                    break;
            }
        }

        #endregion

        #region Data Preparing logic and functions.

        /// <summary>
        /// Clears both collections first, then loads only the one that matches SelectedOption.
        /// Example: with AllUsers selected, UsersAndGroups becomes empty, the flat list is emptied
        /// and refilled with users sorted by Name, and the group tree stays empty.
        /// </summary>
        private async Task RefreshBrowsingDataObjects(CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                LoadingError = string.Empty;
                // Setting null discards the group tree; the getter then hands out a fresh empty
                // view.
                UsersAndGroups = null;
                ((List<WidgetCollectionDataItem<IWorkstationObject>>)BrowsingDataObjects.SourceCollection).Clear();
                // Clearing the plain List does not notify the view, so Refresh is needed for bound
                // controls to drop the old rows.
                BrowsingDataObjects.Refresh();

                using (new ShowBusy(_uniqueId, show => { IsLoading = show; }))
                {
                    switch (SelectedOption)
                    {
                        case UserManagementOption.AllUsers:
                            var allUserList = await _userManagementService.GetAllUsers(SelectedEnvironment, cancellationToken);
                            // Sorted in place by Name using string.CompareTo, which compares by
                            // the current culture.
                            allUserList.Sort((x, y) => x.Name.CompareTo(y.Name));
                            var allUsers = allUserList.Select(p => new WidgetCollectionDataItem<IWorkstationObject>(p));
                            BrowsingDataObjects.AddItems(allUsers);
                            break;

                        case UserManagementOption.AllGroups:
                            var groups = await _userManagementService.GetUserGroupsTopLevel(SelectedEnvironment, cancellationToken);
                            var groupVMs =
                                groups.Select(
                                    p =>
                                        new UserOrGroupTreeViewModel(_userManagementService, SelectedEnvironment, p, _localizedConstantsService, WindowId))
                                    .ToList();
                            // Sort without a comparer relies on the default ordering of
                            // UserOrGroupTreeViewModel.
                            groupVMs.Sort();
                            // Goes through the setter, so the current search filter is attached to
                            // the new tree.
                            UsersAndGroups = new ListCollectionView(groupVMs);
                            break;

                        case UserManagementOption.AllSecurityRoles:
                            var securityRoleList = await _userManagementService.GetSecurityRoles(SelectedEnvironment, cancellationToken);
                            securityRoleList.Sort((x, y) => x.Name.CompareTo(y.Name));
                            var allSecurityRoles = securityRoleList.Select(p => new WidgetCollectionDataItem<IWorkstationObject>(p));
                            BrowsingDataObjects.AddItems(allSecurityRoles);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged even when cancelled; only a failure that was not cancelled becomes
                // visible text in LoadingError.
                _logger.Error("There was an error when getting user, group or security role list.", ex);
                if (!cancellationToken.IsCancellationRequested)
                {
                    LoadingError = ex.GenerateErrorString(_localizedConstantsService.InnerExceptionInfo);
                }
            }
        }

        #endregion

        #region Delete User/Group on main panel functions

        private void DoUserManagementObjectOperation(UserManagementObjectAction operation)
        {
            // Single-object actions take the confirmed DeleteUserOrGroup path and batch actions
            // take DeleteObjects; any other action is ignored.
            switch (operation)
            {
                case UserManagementObjectAction.DeleteUser:
                case UserManagementObjectAction.DeleteGroup:
                    DeleteUserOrGroup();
                    break;

                case UserManagementObjectAction.DeleteUsers:
                case UserManagementObjectAction.DeleteSecurityRoles:
                    DeleteObjects(operation);
                    break;
            }
        }

        private void DeleteUserOrGroup()
        {
            // Fails when there is no environment, or when neither a tree node nor a list item is
            // selected; the error text names DeleteUser even for groups.
            if (SelectedEnvironment == null || (SelectedUserOrGroup == null && SelectedObjects.IsEmpty()))
            {
                MessageBoxHelpers.PopupErrorMessage(string.Format(_localizedConstantsService.ERROR_GENERIC, UserManagementObjectAction.DeleteUser), WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                return;
            }

            // The tree selection wins over the list selection, and only the first selected list
            // item is deleted on this path.
            var targetObject = SelectedUserOrGroup?.WorkstationObject ?? SelectedObjects.FirstOrDefault();
            var message = string.Format(_localizedConstantsService.DeleteObjectWarning, targetObject?.Name);
            // The target is fixed now, but SelectedEnvironment is read again when the user
            // confirms.
            Action confirmCallback = async () =>
            {
                await DoDeleteUserOrGroup(SelectedEnvironment, targetObject);
            };

            MessageBoxHelpers.PopupConfirmation(message, WindowId, confirmCallback, messenger: MessengerInstance);
        }

        private async Task DoDeleteUserOrGroup(RestEnvironment restEnvironment, IWorkstationObject objectToDelete)
        {
            try
            {
                if (restEnvironment == null || objectToDelete == null)
                {
                    // Thrown inside the try, so a missing environment or object ends in the same
                    // error popup as a failed request.
                    throw new ArgumentNullException();
                }

                // Objects whose Subtype is neither User nor Group fall through; nothing is deleted
                // or reported.
                if (objectToDelete.Subtype == ObjectSubtype.User)
                {
                    var result = await _userManagementService.DeleteUser(restEnvironment, objectToDelete as RestUser).RunModal(WindowId, MessengerInstance);
                    ProcessResponse(result, objectToDelete);
                }
                else if (objectToDelete.Subtype == ObjectSubtype.Group)
                {
                    var result = await _userManagementService.DeleteUserGroup(restEnvironment, objectToDelete as RestUserGroup).RunModal(WindowId, MessengerInstance);
                    ProcessResponse(result, objectToDelete);
                }
            }
            catch (Exception ex)
            {
                // Picks DeleteUser or DeleteGroup for the text by Subtype; a null object is
                // reported as a group.
                var error = string.Format(_localizedConstantsService.ERROR_GENERIC, objectToDelete?.Subtype == ObjectSubtype.User ? UserManagementObjectAction.DeleteUser : UserManagementObjectAction.DeleteGroup);
                MessageBoxHelpers.PopupErrorMessage(ex, error, WindowId, MessengerInstance);
            }
        }

        private void DeleteObjects(UserManagementObjectAction operation)
        {
            // Checks the filtered selection, so items hidden by a search do not count.
            if (SelectedEnvironment == null || SelectedObjects.IsEmpty())
            {
                MessageBoxHelpers.PopupErrorMessage(string.Format(_localizedConstantsService.ERROR_GENERIC, operation), WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                return;
            }

            // One item gets the named warning and several get a count. Example: three selected
            // items format DELETE_OBJECTS_WARNING with 3.
            var message = SelectedObjects.Count == 1
                ? string.Format(_localizedConstantsService.DeleteObjectWarning, SelectedObjects.First().Name)
                : string.Format(_localizedConstantsService.DELETE_OBJECTS_WARNING, SelectedObjects.Count);
            // SelectedEnvironment and SelectedObjects are read again when the user confirms, not
            // when the popup opens.
            Action confirmCallback = async () =>
            {
                await DoDeleteObjects(SelectedEnvironment, SelectedObjects, operation).RunModal(WindowId, MessengerInstance);
            };

            MessageBoxHelpers.PopupConfirmation(message, WindowId, confirmCallback, messenger: MessengerInstance);
        }

        /// <summary>
        /// Deletes one object at a time in list order. On each failure the loop waits for the user:
        /// Skip moves on to the next object, and any other answer ends the batch. Successful
        /// deletions are collected and reported in one message.
        /// </summary>
        private async Task DoDeleteObjects(RestEnvironment restEnvironment, List<IWorkstationObject> objectsToDelete, UserManagementObjectAction operation)
        {
            if (objectsToDelete.IsEmpty())
            {
                _logger.Warn("There is no object to delete, cancel the operation");
                return;
            }
            var deletedObjects = new List<IWorkstationObject>();
            // The last object has nothing after it to skip to, so its failure dialog omits Skip.
            // Example: deleting A, B, C where B fails offers OK, Cancel and Skip; Skip tries C,
            // and if C fails only OK and Cancel are offered.
            var failedToDeleteObject = objectsToDelete.LastOrDefault();
            foreach (var workstationObject in objectsToDelete)
            {
                var objectOperation = workstationObject;
                // The dialog callback completes this, so the loop can await the user's answer;
                // TrySetResult ignores any second callback.
                var callBackTask = new TaskCompletionSource<WorkstationMessageBoxResult>();
                string reason = string.Empty;
                try
                {
                    // Inside the try, so anything it throws is reported as this object's failure,
                    // with the exception message as the reason.
                    restEnvironment.EnsureObjectNotNull(nameof(restEnvironment));
                    var result = await _userManagementService.DeleteObject(restEnvironment, objectOperation);
                    // A null result counts as success; only an explicit Error status is a
                    // failure.
                    if (result != null && result.Status == RestStatus.Error)
                    {
                        reason = result.Message;
                    }
                    else
                    {
                        deletedObjects.Add(objectOperation);
                        // Bypasses the failure dialog below, which only failures reach.
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    reason = ex.Message;
                }

                var message = string.Format(_localizedConstantsService.DELETE_OBJECT_FAILED, objectOperation?.Name);
                var button = objectOperation?.UniqueId == failedToDeleteObject?.UniqueId ? WorkstationMessageBoxButton.OKCancel : WorkstationMessageBoxButton.OkCancelSkip;
                Action<WorkstationMessageBoxResult> callback = result => callBackTask.TrySetResult(result);
                MessageBoxHelpers.PopupErrorMessage(callback, message, button, reason, WindowId, MessengerInstance);
                // The loop pauses here until the popup's callback fires.
                WorkstationMessageBoxResult userResult = await callBackTask.Task;
                if (userResult != WorkstationMessageBoxResult.Skip)
                {
                    break;
                }
            }

            // Only objects actually deleted are reported, and nothing is sent when none succeeded.
            // The message goes out without a token, so this instance's own default-channel
            // registration receives it too.
            if (deletedObjects.Count > 0)
            {
                var operationResult = new UserManagementDataOperationMessage(operation, deletedObjects);
                MessengerInstance.Send(operationResult);
            }
        }

        private void ProcessResponse(RestStatusResponse response, IWorkstationObject obj)
        {
            // As in DoDeleteObjects, a null response counts as success; only RestStatus.Error
            // shows the failure with the server's message.
            if (response != null && response.Status == RestStatus.Error)
            {
                MessageBoxHelpers.PopupErrorMessage(string.Format(_localizedConstantsService.DELETE_OBJECT_FAILED,
                                obj.Name), WindowId, MessengerInstance, response.Message, localizedConstantsService: _localizedConstantsService);
            }
            else
            {
                // DeleteAction throws for types other than user and group; that exception leaves
                // here and ends in the error popup of DoDeleteUserOrGroup.
                var operationResult = new UserManagementDataOperationMessage(DeleteAction(obj), obj);
                MessengerInstance.Send(operationResult);
            }
        }

        //Actually it only handle two object type: user and user group
        private UserManagementObjectAction DeleteAction(IWorkstationObject obj)
        {
            if (obj.WorkstationObjectType == ClientObjectType.UserGroup)
            {
                return UserManagementObjectAction.DeleteGroup;
            }

            if (obj.WorkstationObjectType == ClientObjectType.User)
            {
                return UserManagementObjectAction.DeleteUser;
            }

            throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, nameof(obj));
        }

        #endregion

        #region Sync on UI on main panel for Workstation Objects

        private void SyncWorkStationObjectOperation(UserManagementDataOperationMessage objectOperation)
        {
            // Only the first source object decides relevance: an empty list, or an object from
            // another environment, is ignored.
            var obj = objectOperation.SourceList.FirstOrDefault();
            if (obj == null || obj.GetEnvironment()?.UniqueId != SelectedEnvironment?.UniqueId)
            {
                return;
            }

            try
            {
                switch (objectOperation.OperationType)
                {
                    case UserManagementObjectAction.DeleteGroup:
                        // Reloads only if the deleted group is one of the loaded top-level nodes;
                        // groups nested deeper in the tree do not match this check.
                        if (UsersAndGroups.SourceCollection.Cast<UserOrGroupTreeViewModel>()?.FirstOrDefault(p => p.WorkstationObject?.UniqueId == obj.UniqueId) != null)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;

                    case UserManagementObjectAction.DeleteUser:
                    case UserManagementObjectAction.DeleteUsers:
                    case UserManagementObjectAction.AddUser:
                        // User changes reload only while the user list is shown.
                        if (SelectedOption == UserManagementOption.AllUsers)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;
                    case UserManagementObjectAction.AddGroup:
                        if (SelectedOption == UserManagementOption.AllGroups)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;

                    case UserManagementObjectAction.UpdateUser:
                        // A null MembershipChanges makes the lifted comparison false, so only real
                        // membership edits reload, whatever option is selected.
                        if (objectOperation.UserChanges.MembershipChanges?.Count > 0)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;

                    case UserManagementObjectAction.UpdateGroup:
                        // Member or membership changes reload regardless of SelectedOption.
                        if (objectOperation.GroupChanges.HasMembersChanges || objectOperation.GroupChanges.MembershipChanges?.Count > 0)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;
                    case UserManagementObjectAction.DeleteSecurityRoles:
                    case UserManagementObjectAction.AddSecurityRole:
                    case UserManagementObjectAction.UpdateSecurityRole:
                        if (SelectedOption == UserManagementOption.AllSecurityRoles)
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the panel shows nothing.
                var error = string.Format("Error while synchronizing views:{0}\n", objectOperation);
                _logger.Error(error, ex);
            }
        }

        #endregion

        #region UI Events functions
        // Event only call from main view model to update UI with for unselect all in the collections selected. 
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Skips messages this instance sent itself and, through IsActive, SearchBy messages
            // while the selector is inactive.
            if (msg == null || msg.Sender == this || !IsActive(msg))
            {
                return;
            }
            try
            {
                var changedUIElement = msg.ChangedUIElement;
                switch (changedUIElement)
                {
                    case ChangedStatusElement.SmartFolder:
                        // Leaving the UserManagement folder clears selections and deactivates the
                        // selector, so later SearchBy messages are ignored; entering the folder
                        // reactivates it.
                        if (msg.OldValue != null && (SmartFolder)msg.OldValue == SmartFolder.UserManagement)
                        {
                            UnselectAll();
                            EnvironmentSelectorVM.IsActive = false;
                        }
                        else if (msg.NewValue != null && (SmartFolder)msg.NewValue == SmartFolder.UserManagement)
                        {
                            EnvironmentSelectorVM.IsActive = true;
                        }
                        break;
                    case ChangedStatusElement.Refresh:
                        // Unboxing a null or non-SmartFolder value throws here, which the catch
                        // below logs.
                        var oldValue = (SmartFolder)msg.OldValue;
                        var newValue = (SmartFolder)msg.NewValue;
                        // Reloads only when the refresh targets UserManagement while already on it
                        // and an environment is chosen.
                        if (newValue == SmartFolder.UserManagement && oldValue == newValue && SelectedEnvironment != null)
                        {
                            RefreshBrowsingDataObjects(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                        }
                        break;
                    case ChangedStatusElement.SearchBy:
                        // Goes through the setter, which runs ExecuteSearch only when the value
                        // differs.
                        SearchValue = (KeyValuePair<string, SearchOptions>)msg.NewValue;
                        break;
                }
            }
            catch (Exception ex)
            {
                var error = string.Format("Error while updating the interface:{0} to :{1} from: {2}\n", msg.ChangedUIElement, msg.NewValue, msg.OldValue);

                _logger.Error(error, ex);
            }
        }

        private bool IsActive(MainViewModelStatusChangedMsg msg)
        {
            // Non-search messages always pass; search messages need the selector to be active.
            return msg.ChangedUIElement != ChangedStatusElement.SearchBy || EnvironmentSelectorVM.IsActive;
        }

        private void DoWorkStationObjectOperation(WorkStationObjectAction operation)
        {
            // Every other action is ignored.
            if (operation == WorkStationObjectAction.UnselectAll)
            {
                UnselectAll();
            }
        }

        private void UnselectAll()
        {
            // Clears selection only in the collection that the current option shows.
            switch (SelectedOption)
            {
                case UserManagementOption.AllUsers:
                case UserManagementOption.AllSecurityRoles:
                    UnselectAllObjects();
                    break;
                case UserManagementOption.AllGroups:
                    UnselectUserOrGroup();
                    break;
            }
        }

        private void UnselectAllObjects()
        {
            // Walks SourceCollection rather than the filtered view, so hidden items lose their
            // selection too.
            BrowsingDataObjects.SourceCollection.Cast<WidgetCollectionDataItem<IWorkstationObject>>().ForEach(item => { item.IsSelected = false; });
        }

        private void UnselectUserOrGroup()
        {
            // IsSelected is cleared on the node before the property is set to null; while
            // IsLoading is true, the setter ignores the null assignment.
            if (SelectedUserOrGroup != null)
            {
                SelectedUserOrGroup.IsSelected = false;
                SelectedUserOrGroup = null;
            }
        }
        #endregion

        #region Search function and helper functions
        /// <summary>
        /// Attaches a filter predicate to the given view and returns the same view, or null for
        /// null input. Setting Filter on a ListCollectionView refreshes it, so the predicate runs
        /// for each item at once and again on every later refresh.
        /// </summary>
        private ListCollectionView FilterObjects(string keyWord, SearchOptions searchOptions, ListCollectionView dataObjects)
        {
            if (dataObjects != null)
            {
                dataObjects.Filter = p =>
                {
                    // Flat list items match on Name; a null object or a null name is filtered out.
                    if (p is WidgetCollectionDataItem<IWorkstationObject>)
                    {
                        var workStationObject = (p as WidgetCollectionDataItem<IWorkstationObject>).DataItem;
                        return workStationObject?.Name?.Contains(keyWord, searchOptions) ?? false;
                    }
                    if (p is TreeViewItemViewModel model)
                    {
                        // Nodes with loaded, non-empty children are filtered recursively. If
                        // HasChildren then reports true, the node is kept and expanded even when
                        // its own name does not match, so a matching descendant stays reachable.
                        if (model.Children != null && !model.HasDummyChild && model.Children.SourceCollection.Cast<TreeViewItemViewModel>().Any())
                        {
                            model.Children = FilterObjects(keyWord, searchOptions, model.Children);
                            if (model.HasChildren)
                            {
                                model.IsExpanded = true; return true;
                            }
                        }
                        // Leaf nodes, nodes whose children are not loaded yet and nodes whose
                        // children were all filtered out are kept only if their own name matches.
                        return (model.WorkstationObject?.Name).Contains(keyWord, searchOptions);
                    }
                    // Any other item type is hidden.
                    return false;
                };
            }
            return dataObjects;
        }
        #endregion

        #region IDisposable support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The cancellation helper is the only resource released here.
                _cancellationTokenHelper.Dispose();
            }
        }

        public void Dispose()
        {
            // No finalizer exists, so Dispose(bool) is only ever called with true.
            Dispose(true);
        }
        #endregion
    }
}
