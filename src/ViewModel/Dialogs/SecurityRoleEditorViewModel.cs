/*
 * Drives a dialog that creates a new security role or edits an existing one. Initialize loads all
 * privilege categories and, when editing, the role's current privileges. It then fills one
 * grouped, sorted collection view with project-level privilege items that carry a selection flag,
 * and the search text and the "selected only" switch filter that view. Creating sends the name,
 * description and checked privilege ids to the lookup service and closes the window. Applying
 * changes sends only the fields and privileges that differ from the loaded state. Both paths
 * broadcast a UserManagementDataOperationMessage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using FluentValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Dialogs
{
    public class SecurityRoleEditorViewModel : PropertiesViewModelBase<SecurityRoleEditorViewModel>
    {
        /// <summary>
        /// The SecurityRoleName setter raises its change notification with this string, so it must
        /// stay equal to that property's name.
        /// </summary>
        private const string SECURITY_ROLE_NAME = "SecurityRoleName";

        private IAPIUserGroupsServiceLookups _apiUserGroupsServicesLookups;
        private readonly List<WidgetCollectionDataItem<IPropertiesTabViewModel>> _defaultTabs;

        private RestSecurityRole _restSecurityRole;
        private RestEnvironment _environment;

        private string _searchKeyWords = string.Empty,
            _securityRoleName;

        private bool _isFocused, _isViewSelectedOnly;

        private ListCollectionView _privilegeBrowsingObjects;

        public SecurityRoleEditorViewModel(IMessenger messenger, IPluginManager pluginManager, ILocalizedConstantsService localizedConstantsService,
            IAPIUserGroupsServiceLookups apiUserGroupsServicesLookups, AbstractValidator<SecurityRoleEditorViewModel> validator,
             IPropertiesTabData propertiesTabData)
            : base(messenger, pluginManager, localizedConstantsService)
        {
            _apiUserGroupsServicesLookups = apiUserGroupsServicesLookups;

            // _validator belongs to the base class, and each Validate(this) call below checks this
            // instance against it.
            _validator = validator;
            _defaultTabs = propertiesTabData.SecurityRolePropertiesTabs;
        }

        /// <summary>
        /// Returns false when loading fails, after closing the window and showing an error, so the
        /// caller can tell whether the dialog is usable.
        /// </summary>
        public async Task<bool> Initialize(RestEnvironment environment, RestSecurityRole securityRole = null)
        {
            try
            {
                environment.EnsureObjectNotNull(nameof(environment));
                Environment = environment;

                PropertiesTabs = _defaultTabs;
                // The first tab's type is selected, or the default value if there are no tabs.
                TabControlSelectedValue = PropertiesTabs.Select(t => t.DataItem.TabType).FirstOrDefault();

                Title = securityRole == null ? _localizedConstantsService.CreateNewSecurityRoleTitle : securityRole.Name;
                // All categories are fetched in both modes, because the browsing list always shows
                // every project-level privilege, checked or not.
                List<PrivilegeCategoryDTO> allPrivilegeCaterogies = await _apiUserGroupsServicesLookups.GetPrivilegeCategories(environment.EnvironmentDTO);
                if (securityRole != null)
                {
                    IsEditing = true;
                    RestSecurityRole = securityRole;

                    // The role's privileges come from a fresh server call and not from the passed
                    // object; in create mode CurrentSelectedPrivileges stays unset, so nothing
                    // starts checked.
                    var securityRoleApiInfo = await _apiUserGroupsServicesLookups.GetSecurityRole(environment.EnvironmentDTO, securityRole.Id);
                    CurrentSelectedPrivileges = securityRoleApiInfo.Privileges;
                }

                InitPrivilegeBrowsingObjects(allPrivilegeCaterogies, CurrentSelectedPrivileges);
                // Validation runs once up front, so HasErrors and the command states are correct
                // before the user types.
                Validate(this);
                return true;
            }
            catch (Exception openSecurityRoleEditorException)
            {
                // The close message is sent before the error popup, so a dialog that failed to
                // load does not stay open behind it.
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                MessageBoxHelpers.PopupErrorMessage(openSecurityRoleEditorException,
                    _localizedConstantsService.OpenSecurityRoleEditorFailed, WindowId, MessengerInstance);

                return false;
            }
        }
        public bool IsEditing { get; set; }

        /// <summary>
        /// The setter writes the name and description backing fields directly, which skips the
        /// SecurityRoleName setter's validation and command refresh during loading, and it sets
        /// SourceObject to the role.
        /// </summary>
        public RestSecurityRole RestSecurityRole
        {
            get { return _restSecurityRole; }
            private set
            {
                if (_restSecurityRole == value)
                    return;

                _restSecurityRole = value;
                RaisePropertyChanged(nameof(RestSecurityRole));

                SourceObject = _restSecurityRole;

                _securityRoleName = _restSecurityRole.Name;
                RaisePropertyChanged(nameof(SecurityRoleName));

                _description = _restSecurityRole.Description;
               RaisePropertyChanged(nameof(Description));
            }
        }

        public RestEnvironment Environment
        {
            get { return _environment; }
            set
            {
                if (_environment == value)
                    return;

                _environment = value;
                RaisePropertyChanged(nameof(Environment));
            }
        }

        public string SecurityRoleName
        {
            get { return _securityRoleName; }
            // Every name change revalidates and re-queries both commands, so Create and Apply are
            // enabled only while the name passes validation.
            set
            {
                if (_securityRoleName == value)
                    return;

                _securityRoleName = value;
                RaisePropertyChanged(SECURITY_ROLE_NAME);
                Validate(this);
                CreateSecurityRoleCommand.RaiseCanExecuteChanged();
                ApplyChangesCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged(nameof(IsFocused));
            }
        }

        public string SearchKeyWords
        {
            get { return _searchKeyWords; }
            set
            {
                // Changing the text does not refilter; the filter uses the new text only when
                // SearchCommand or FilterBrowsingObjects runs.
                if (_searchKeyWords == value)
                    return;

                _searchKeyWords = value;
                RaisePropertyChanged(nameof(SearchKeyWords));
            }
        }

        public bool IsViewSelectedOnly
        {
            get { return _isViewSelectedOnly; }
            set
            {
                if (_isViewSelectedOnly == value)
                    return;

                _isViewSelectedOnly = value;
                RaisePropertyChanged(nameof(IsViewSelectedOnly));

                // Switching "selected only" reapplies the filter at once, unlike typing search
                // text.
                FilterBrowsingObjects();
            }
        }

        private void FilterBrowsingObjects()
        {
            // Setting Filter makes the view re-evaluate every item with this predicate. For
            // example, with the search "read" and "selected only" on, a checked "Read data" stays
            // visible, while an unchecked "Read data" and a checked "Write" are hidden; the match
            // ignores case.
            PrivilegeBrowsingObjects.Filter = delegate (object p)
            {
                PrivilegeDataItem dataItem = p as PrivilegeDataItem;
                var name = dataItem?.DataItem?.Name;
                if (IsViewSelectedOnly)
                    return dataItem?.IsSelected == true && name.Contains(SearchKeyWords, StringComparison.OrdinalIgnoreCase);

                return name.Contains(SearchKeyWords, StringComparison.OrdinalIgnoreCase);
            };

            RaisePropertyChanged(nameof(PrivilegeBrowsingObjects));
        }

        private List<PrivilegeDTO> CurrentSelectedPrivileges { get; set; }

        /// <summary>
        /// The view is created once on first access over a List of PrivilegeDataItem, so
        /// InitPrivilegeBrowsingObjects can cast SourceCollection back and refill it in place.
        /// Items are grouped by CategoryType and sorted by category and then by privilege name.
        /// </summary>
        public ListCollectionView PrivilegeBrowsingObjects
        {
            get
            {
                if (_privilegeBrowsingObjects == null)
                {
                    _privilegeBrowsingObjects =
                        new ListCollectionView(new List<PrivilegeDataItem>());
                    _privilegeBrowsingObjects.GroupDescriptions.Add(
                        new PropertyGroupDescription("CategoryType"));
                    _privilegeBrowsingObjects.SortDescriptions.Add(
                        new SortDescription("CategoryType", ListSortDirection.Ascending));
                    _privilegeBrowsingObjects.SortDescriptions.Add(
                        new SortDescription("PrivilegeName", ListSortDirection.Ascending));
                }

                return _privilegeBrowsingObjects;
            }
        }

        private void InitPrivilegeBrowsingObjects(List<PrivilegeCategoryDTO> allPrivilegeCaterogies, List<PrivilegeDTO> selectedPrivileges)
        {
            var privilegeItems = (List<PrivilegeDataItem>)PrivilegeBrowsingObjects.SourceCollection;
            // Clearing first keeps a repeated Initialize from adding duplicate items.
            privilegeItems.Clear();
            if (!allPrivilegeCaterogies.IsEmpty())
            {
                // SelectMany is lazy, but AddRange enumerates it right away, so each category item
                // collects its privilege items here. Only project-level privileges are kept, and
                // an item is checked when its Id matches a selected privilege. For example, with
                // selected ids {3} and a category holding project-level 3 and non-project 5, only
                // item 3 is added, and it is checked.
                privilegeItems.AddRange(allPrivilegeCaterogies.SelectMany(c =>
                {
                    PrivilegeCategoryDataItem categoryItem = new PrivilegeCategoryDataItem(c);
                    return c.Privileges.Where(p=> p.IsProjectLevelPrivilege).Select(p =>
                    {
                        PrivilegeDataItem privilegeItem = new PrivilegeDataItem(p)
                        {
                            IsSelected = selectedPrivileges != null && selectedPrivileges.Exists(sp => sp.Id == p.Id)
                        };
                        privilegeItem.Category = categoryItem;
                        categoryItem.AddPrivilege(privilegeItem);
                        return privilegeItem;
                    });
                }));
            }
            // The view wraps a plain List that raises no change events, so Refresh is needed for
            // it to show the refilled items.
            PrivilegeBrowsingObjects.Refresh();
            RaisePropertyChanged(nameof(PrivilegeBrowsingObjects));
        }


        /// <summary>
        /// Clears the search and reapplies the filter, which shows all items again or only the
        /// checked ones when "selected only" is on.
        /// </summary>
        public RelayCommand CleanKeyWordsCommand => _cleanKeyWordsCommand
             ?? (_cleanKeyWordsCommand = new RelayCommand(
                 () =>
                 {
                     SearchKeyWords = string.Empty;
                     FilterBrowsingObjects();
                 }));

        public RelayCommand FocusCommand => _focusCommand
                ?? (_focusCommand = new RelayCommand(
                    () =>
                    {
                        IsFocused = true;
                    }));

        public RelayCommand LostFocusCommand => _lostFocusCommand
                ?? (_lostFocusCommand = new RelayCommand(
                    () =>
                    {
                        IsFocused = false;
                    }));

        public RelayCommand SearchCommand => _searchCommand
        ?? (_searchCommand = new RelayCommand(
            () =>
            {
                FilterBrowsingObjects();
            }));

        #region protected

        /// <summary>
        /// Apply is allowed only while validation reports no errors.
        /// </summary>
        protected override bool ApplyNativeChangesCanExecute()
        {
            return !HasErrors;
        }

        protected override async Task<bool> ApplyChangesExecute()
        {
            try
            {
                var envDTO = Environment.EnvironmentDTO;
                // A null name or description in the request means the value is unchanged from the
                // loaded role.
                var securityRoleChanges = new SecurityRoleInfoChangesDTO
                {
                    UpdatedName = SecurityRoleName != RestSecurityRole.Name ? SecurityRoleName : null,
                    UpdatedDescription = Description != RestSecurityRole.Description ? Description : null
                };
                // This query is lazy and is read again by each Except below, so it always reflects
                // the current check boxes.
                var updatedSelectedPrivilegeDtos = PrivilegeBrowsingObjects
                    .SourceCollection.Cast<PrivilegeDataItem>()
                    .Where(item => item.IsSelected).Select(p => p.DataItem);
                // Added and removed privileges are set differences between the checked items and
                // the loaded ones. For example, loaded {A, B} with {B, C} checked gives added {C}
                // and removed {A}.
                securityRoleChanges.AddedPrivileges = updatedSelectedPrivilegeDtos.Except(CurrentSelectedPrivileges);
                securityRoleChanges.RemovedPrivileges = CurrentSelectedPrivileges.Except(updatedSelectedPrivilegeDtos);

                // When nothing differs, the dialog counts as applied and no server call is made.
                if (securityRoleChanges.UpdatedName == null
                    && securityRoleChanges.UpdatedDescription == null
                    && securityRoleChanges.AddedPrivileges.IsEmpty()
                    && securityRoleChanges.RemovedPrivileges.IsEmpty())
                    return true;

                // The update runs through RunModal for this window, and its returned DTO becomes
                // the role that is broadcast.
                SecurityRoleDTO securityRoleDTO =
                    await _apiUserGroupsServicesLookups.UpdateSecurityRoleInfo(envDTO, RestSecurityRole.Id, securityRoleChanges).RunModal(WindowId, MessengerInstance);

                RestSecurityRole restSecurityRole = new RestSecurityRole(Environment, securityRoleDTO);

                var message = new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateSecurityRole,
                    restSecurityRole);
                // Other views that listen for user-management messages receive the updated role
                // from this message.
                MessengerInstance.Send(message);

                return true;
            }
            catch (Exception updateSecurityRoleException)
            {
                string updateSecurityRoleMessage = _localizedConstantsService.UpdateSecurityRoleFailed;
                MessageBoxHelpers.PopupErrorMessage(updateSecurityRoleException, updateSecurityRoleMessage, WindowId, MessengerInstance);
                return false;
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        private RelayCommand _createSecurityRoleCommand;
        private RelayCommand _cleanKeyWordsCommand;
        private RelayCommand _focusCommand;
        private RelayCommand _lostFocusCommand;
        private RelayCommand _searchCommand;

        /// <summary>
        /// Can run only while HasErrors is false. It sends the ids of every checked item, whether
        /// or not the filter shows it.
        /// </summary>
        public RelayCommand CreateSecurityRoleCommand => _createSecurityRoleCommand
            ?? (_createSecurityRoleCommand = new RelayCommand(async () =>
            {
                try
                {
                    var currentEnv = Environment.EnvironmentDTO;

                    var currentSelectedPrivilegeIds = PrivilegeBrowsingObjects
                    .SourceCollection.Cast<PrivilegeDataItem>()
                    .Where(item => item.IsSelected).Select(item => item.DataItem.Id).ToList();

                    var newSecurityRoleId = await _apiUserGroupsServicesLookups.CreateSecurityRole(currentEnv, SecurityRoleName, currentSelectedPrivilegeIds, Description)
                        .RunModal(WindowId, MessengerInstance);

                    // The window closes only after the server returns the new id; on failure it
                    // stays open with an error popup, so the user can retry.
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    // The broadcast role carries only the new Id; no name or description is set on
                    // it here.
                    RestSecurityRole newRestSecurityRole =
                                new RestSecurityRole(Environment, new EVRELORObjectDTO { Id = newSecurityRoleId });

                    var message = new UserManagementDataOperationMessage(UserManagementObjectAction.AddSecurityRole,
                             newRestSecurityRole);
                    MessengerInstance.Send(message);
                }
                catch (Exception openSecurityRoleEditorException)
                {
                    string openSecurityRoleEditorMessage = _localizedConstantsService.CreateSecurityRoleFailed;
                    MessageBoxHelpers.PopupErrorMessage(openSecurityRoleEditorException, openSecurityRoleEditorMessage, WindowId, MessengerInstance);
                }
            },() => !HasErrors));

        #endregion protected
    }
}
