/*
 * Drives a dialog that either creates a user group or edits an existing one on a REST environment.
 * Initialize picks the mode: given a group it fetches the group, its memberships, its members and
 * its security roles, and given none it prepares an empty group. In edit mode, name and
 * description changes go straight into a UserGroupChangesHelper. Membership and member additions
 * and removals are kept in a per-action dictionary and only merged into that helper when Save
 * runs. Create and Save both post role changes afterwards, broadcast messenger notifications and
 * close the window. Searches and validation run without being awaited, each using a token from its
 * own CancellationTokenHelper, and their results are dropped once that token is cancelled.
 */
using FluentValidation;
using FluentValidation.Results;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Utils.UserManagement;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel {
	public class AdministerUserGroupDialogViewModel : AdministerUserMgmtDialogsViewModelBase<AdministerUserGroupDialogViewModel>, IDisposable{
		#region Private members
		private string _guiTitle = string.Empty;
		private bool _isEditUserGroup;
		/// <summary>
		/// Collects the edits sent to UpdateUserGroup on save. Name and description edits are added
		/// as they happen, while membership and member edits are merged in from _groupsUpdateList
		/// at save time.
		/// </summary>
		private Workstation.Model.Utils.UserManagement.UserGroupChangesHelper _userGroupChangesList;
		/// <summary>
		/// Maps each membership or member action to the ids it touched, filled only in edit mode
		/// through AddUpdatesToList. Entries are never collapsed, so adding and then removing the
		/// same id leaves that id under both actions.
		/// </summary>
		private Dictionary<UserGroupUpdateAction, List<string>> _groupsUpdateList = new Dictionary<UserGroupUpdateAction, List<string>>();
		private IWorkstationEnvironment _selectedEnvironment;
		/// <summary>
		/// Supplies the token for the members search (GetMembersSearchResults), while the next
		/// helper serves the group-membership search.
		/// </summary>
		private CancellationTokenHelper _cancellationTokenUserUserGroupsSearch;
		private CancellationTokenHelper _cancellationTokenUserGroupsSearch;
		private UserGroupDTO _userGroup;
		private ObservableCollection<IUserOrUserGroupDTO> _selectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>();
		private ObservableCollection<IUserOrUserGroupDTO> _selectedUserAndUserGroups = new ObservableCollection<IUserOrUserGroupDTO>();
		private string _searchKeyWords = string.Empty;
		private string _searchMembersKeywords = string.Empty;
		#endregion
		/// <summary>
		/// Stores the injected services and creates the two search token helpers and the validation
		/// token helper, which Dispose later releases.
		/// </summary>
		public AdministerUserGroupDialogViewModel(ILocalizedConstantsService localizedConstantsService, IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups, IUserManagementService userManagementService, IMessenger messenger, AbstractValidator<AdministerUserGroupDialogViewModel> validator) {
			_localizedConstantsService = localizedConstantsService;
			_userManagementService = userManagementService;
			_apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
			MessengerInstance = messenger;
			_validator = validator;
			_cancellationTokenHelper = new CancellationTokenHelper();
			_cancellationTokenUserUserGroupsSearch = new CancellationTokenHelper();
			_cancellationTokenUserGroupsSearch = new CancellationTokenHelper();
			_userGroupChangesList = new UserGroupChangesHelper(_localizedConstantsService);
		}

		/// <summary>
		/// Returns false when no environment is given (logged) or when loading fails, in which case
		/// the dialog is told to close and the error is shown against the parent window.
		/// IsEditUserGroup is set before loading so that assigning SelectedEnvironment inside
		/// LoadUserGroupInfo skips the create-mode roles initialisation. In create mode the
		/// SelectedEnvironment assignment is what starts InitializeProjectsAndRoles with no
		/// existing roles.
		/// </summary>
		public async Task<bool> Initialize(UserGroupDTO userGroupDto, RestEnvironment selectedRestEnvironment) {
			if (selectedRestEnvironment == null) {
				_logger.Error("Cannot open User Group Editor window because selectedRestEnvironment cannot be null.");
				return false;
			}
			if (userGroupDto != null) {
				IsEditUserGroup = true;
				try {
					await LoadUserGroupInfo(userGroupDto, selectedRestEnvironment);
				}
				catch (Exception e) {
					MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
					MessageBoxHelpers.PopupErrorMessage(e, _localizedConstantsService.CANNOT_GET_USER_GROUP_INFO_MESSAGE, ParentWindowId, MessengerInstance);
					return false;
				}
			} else {
				GuiTitle = _localizedConstantsService.CREATE_NEW_USER_GROUP_TEXT;
				SelectedEnvironment = selectedRestEnvironment;
				SelectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>();
			}
			return true;
		}
		
		/// <summary>
		/// Any failure here propagates to Initialize, which handles it.
		/// </summary>
		private async Task LoadUserGroupInfo(UserGroupDTO userGroupDto, RestEnvironment selectedRestEnvironment) {
			EnvironmentDTO envDto = selectedRestEnvironment.EnvironmentDTO;
			// The group is fetched first because the three lookups below all need its Id.
			UserGroupDto = await _apiUserGroupsServiceLookups.GetUserGroup(envDto, userGroupDto.Id);
			// Memberships, members and security roles are fetched in parallel, and WhenAll
			// rethrows if any of the three fails.
			var task1 = Task.Run(async () => {
				var groupMemberships = await _apiUserGroupsServiceLookups.GetUserGroupMemberships(envDto, UserGroupDto.Id);
				SelectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>(groupMemberships);
			});

			var task2 = Task.Run(async () => {
				var members = await _apiUserGroupsServiceLookups.GetUserGroupMembers(envDto, UserGroupDto.Id, false);
				SelectedUserAndUserGroups = new ObservableCollection<IUserOrUserGroupDTO>(members);
			});

			ProjectRoleListDTO userProjectRoleList = null;
			var task3 = Task.Run(async () => {
				userProjectRoleList = await _apiUserGroupsServiceLookups.GetUserGroupSecurityRoles(envDto, UserGroupDto.Id);
			});
			
			await Task.WhenAll(task1, task2, task3);

			// The roles lookup may yield null, in which case a null role list is handed on.
			var projectsRolesList = userProjectRoleList?.ProjectRoleAccess;
			// Recording the loaded name lets ShouldGroupNameBeValidated skip the availability
			// check while the name is unchanged.
			GroupNameStored = UserGroupDto.Name;
			GuiTitle = GroupNameStored;
			SelectedEnvironment = selectedRestEnvironment;
			await InitializeProjectsAndRoles(selectedRestEnvironment, projectsRolesList);
		}

		/// <summary>
		/// Sets and gets true if the user group is being edited, false if a new group is being created.
		/// </summary>
		public bool IsEditUserGroup {
			get {
				return _isEditUserGroup;
			}
			private set {
				_isEditUserGroup = value;
				RaisePropertyChanged(nameof(IsEditUserGroup));
			}
		}
		private UserGroupChangesHelper UserGroupChangesList { get { return _userGroupChangesList; } }
		private Dictionary<UserGroupUpdateAction, List<string>> GroupsUpdateList { get { return _groupsUpdateList; } }

		public string GuiTitle {
			get {
				return _guiTitle;
			}

			set {
				if (_guiTitle != value) {
					_guiTitle = value;
					RaisePropertyChanged(nameof(GuiTitle));
				}
			}
		}

		/// <summary>
		/// Each real change revalidates, and in edit mode the new value is recorded as a
		/// ReplaceName change.
		/// </summary>
		public string UserGroupName {
			get {
				return UserGroupDto.Name;
			}

			set {
				if (UserGroupDto.Name != value) {
					UserGroupDto.Name = value;
					RaisePropertyChanged(nameof(UserGroupName));
					Validate();
					if(IsEditUserGroup) {
						UserGroupChangesList.Add(UserGroupUpdateAction.ReplaceName, value);
					}
				}
			}
		}

		/// <summary>
		/// Holds the group name when the editing started, used to avoid validation when  group name is not changed during editing.
		/// </summary>
		private string GroupNameStored { get; set; }

		public bool IsEveryoneGroup {
			get {
				return UserGroupDto.Id == UserManagementConstants.EVERYONE_GROUP_ID;
			}
		}

		/// <summary>
		/// Assigning the same reference returns early with no notification or validation. Only in
		/// create mode does a new environment reset the projects-and-roles widget, and a value that
		/// is not a RestEnvironment reaches it as null.
		/// </summary>
		public IWorkstationEnvironment SelectedEnvironment {
			get {
				return _selectedEnvironment;
			}

			set {
				if (_selectedEnvironment == value) {
					return;
				}

				_selectedEnvironment = value;
				if (!IsEditUserGroup) {
					//Initialize the widget based on the server
					InitializeProjectsAndRoles(value as RestEnvironment, null).RunAsyncNoAwait();
				}
				RaisePropertyChanged(nameof(SelectedEnvironment));
				Validate();
			}
		}

		/// <summary>
		/// Unlike the name, a description change does not trigger validation, and it is recorded as
		/// ReplaceDescription only in edit mode.
		/// </summary>
		public string Description {
			get {
				return UserGroupDto.Description;
			}

			set {
				if (UserGroupDto.Description != value) {
					UserGroupDto.Description = value;
					RaisePropertyChanged(nameof(Description));
					if(IsEditUserGroup) {
						UserGroupChangesList.Add(UserGroupUpdateAction.ReplaceDescription, value);
					}
				}
			}
		}
		/// <summary>
		/// The getter lazily creates a blank group so that bindings to Name and Description have an
		/// object to read. The setter ignores null and the current instance, and otherwise stores a
		/// new UserGroupDTO built from the value rather than the passed instance.
		/// </summary>
		public UserGroupDTO UserGroupDto {
			get {
				if (_userGroup == null) {
					_userGroup = new UserGroupDTO("", "");
				}
				return _userGroup;
			}

			set {
				if (_userGroup == value || value == null) {
					return;
				}

				_userGroup = new UserGroupDTO(value);
				RaisePropertyChanged(nameof(UserGroupName));
				Validate();
			}
		}
		protected TabControlSelection _tabControlSelectedValue;
		public TabControlSelection TabControlSelectedValue {
			get {
				return _tabControlSelectedValue;
			}
			set {
				if (_tabControlSelectedValue == value) {
					return;
				}
				_tabControlSelectedValue = value;
				RaisePropertyChanged(nameof(TabControlSelectedValue));
			}
		}
		private ObservableCollection<EVRELORObjectDTO> _searchResultObjectGroups;
		public ObservableCollection<EVRELORObjectDTO> SearchResultObjectGroups {
			get {
				return _searchResultObjectGroups;
			}

			set {
				_searchResultObjectGroups = value;
				RaisePropertyChanged(nameof(SearchResultObjectGroups));
			}
		}
		private IUserOrUserGroupDTO _selectedUserGroup;
		/// <summary>
		/// Selecting a group from search results doubles as adding it. A group whose Id is already
		/// listed, or null, only updates the selection and records nothing. A new group is appended
		/// and, when editing, logged as AddMembership.
		/// </summary>
		public IUserOrUserGroupDTO SelectedUserGroup {
			get {
				return _selectedUserGroup;
			}
			set {

				_selectedUserGroup = value;
				if (_selectedUserGroup != null && SelectedUserGroups.All(u => u.Id != _selectedUserGroup.Id)) {
					// add new membership group if not exist
					SelectedUserGroups.Add(_selectedUserGroup);
					RaisePropertyChanged(nameof(SelectedUserGroups));
					if (IsEditUserGroup) {
						AddUpdatesToList(UserGroupUpdateAction.AddMembership, value.Id);
					}
				}
				RaisePropertyChanged(nameof(SelectedUserGroup));
			}
		}
		public ObservableCollection<IUserOrUserGroupDTO> SelectedUserGroups {
			get {
				return _selectedUserGroups;
			}

			set {
				_selectedUserGroups = value;
				RaisePropertyChanged(nameof(SelectedUserGroups));
			}
		}

		private IUserOrUserGroupDTO _selectedUserAndUserGroup;
		/// <summary>
		/// Works like SelectedUserGroup for the members list: an unlisted item is appended and,
		/// when editing, logged as AddMember, while duplicates by Id and null are ignored.
		/// </summary>
		public IUserOrUserGroupDTO SelectedUserAndUserGroup {
			get {
				return _selectedUserAndUserGroup;
			}
			set {
				_selectedUserAndUserGroup = value;
				if (_selectedUserAndUserGroup != null && SelectedUserAndUserGroups.All(u => u.Id != _selectedUserAndUserGroup.Id)) {
					// add new member if not exist
					SelectedUserAndUserGroups.Add(_selectedUserAndUserGroup);
					RaisePropertyChanged(nameof(SelectedUserAndUserGroups));
					if(IsEditUserGroup) {
						AddUpdatesToList(UserGroupUpdateAction.AddMember, value.Id);
					}
				}
				RaisePropertyChanged(nameof(SelectedUserAndUserGroup));
			}
		}
		public ObservableCollection<IUserOrUserGroupDTO> SelectedUserAndUserGroups {
			get {
				return _selectedUserAndUserGroups;
			}

			set {
				_selectedUserAndUserGroups = value;
				RaisePropertyChanged(nameof(SelectedUserAndUserGroups));
			}
		}

		private bool _isSearching;
		public bool IsSearching {
			get {
				return _isSearching;
			}

			set {
				_isSearching = value;
				RaisePropertyChanged(nameof(IsSearching));
			}
		}

		#region Relay Commands
		private RelayCommand _createUserGroupCommand;
		public RelayCommand CreateUserGroupCommand {
			get {
				return _createUserGroupCommand ?? (_createUserGroupCommand = new RelayCommand(
					async () =>
					{
						await ExecuteCreateUserGroup().RunModal(WindowId, MessengerInstance);
					},
					() =>
					{
						return !HasErrors;
					}));
			}
		}
		/// <summary>
		/// A failure at any step lands in the catch. If the group was already created (for example,
		/// role posting failed), the error callback reopens the editor on it. If creation itself
		/// failed, userGroup is null and the callback only closes the window.
		/// </summary>
		private async Task ExecuteCreateUserGroup() {
			RestEnvironment restEnv = SelectedEnvironment as RestEnvironment;
			EnvironmentDTO envDTO = restEnv.EnvironmentDTO;
			UserGroupDTO userGroup = null;
			try {
				if (SelectedUserGroups.Count > 0) {
					// Memberships are only assigned when at least one group is selected, whereas
					// Members is always assigned, even when empty.
					UserGroupDto.Memberships = SelectedUserGroups.Cast<UserGroupDTO>().ToList();
				}
				UserGroupDto.Members = SelectedUserAndUserGroups.ToList();
				userGroup = await _apiUserGroupsServiceLookups.CreateUserGroup(envDTO, UserGroupDto);
				// Roles are posted against the server-assigned Id, so this must follow creation.
				await PostUpdatedSecurityRoles(envDTO, userGroup.Id);
				MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
				RestUserGroup newUserGroup = new RestUserGroup(restEnv, userGroup);
				var createUserGroupMessage = new UserManagementDataOperationMessage(UserManagementObjectAction.AddGroup, newUserGroup);
				MessengerInstance.Send(createUserGroupMessage, UserManagementOption.AllGroups);

				// Union removes ids that appear both as membership and as member, so each related
				// object is notified once on its own Id token, after the AllGroups notification.
				var membershipsAndMembers = userGroup.Memberships.Union(userGroup.Members);
				foreach (IUserOrUserGroupDTO obj in membershipsAndMembers) {
					MessengerInstance.Send(createUserGroupMessage, obj.Id);
				}
			}
			catch (Exception e) {
				_logger.Debug(e.StackTrace);
				var callbackDetails = GetCallbackDetails(envDTO, userGroup?.Id);
				string errorMessage = _localizedConstantsService.CANNOT_CREATE_NEW_USER_GROUP;
				MessageBoxHelpers.PopupErrorMessage(callbackDetails, e, errorMessage, ParentWindowId, MessengerInstance);
			}
		}

		private RelayCommand _saveCommand;
		public RelayCommand SaveCommand {
			get {
				return _saveCommand ?? (_saveCommand = new RelayCommand(
					async () =>
					{
						await ExecuteSaveUser().RunModal(WindowId, MessengerInstance);
					},
					() =>
					{
						return !HasErrors;
					}));
			}
		}

		/// <summary>
		/// Pending membership and member edits are merged into the changes helper each time this
		/// runs. The group update is only sent when the helper reports changes, but role changes
		/// are posted regardless.
		/// </summary>
		private async Task ExecuteSaveUser() {
			RestEnvironment restEnv = SelectedEnvironment as RestEnvironment;
			EnvironmentDTO envDTO = restEnv.EnvironmentDTO;
			try {
				GroupsUpdateList.ForEach(g => {
					UserGroupChangesList.Add(g.Key, g.Value);
				});

				if(UserGroupChangesList.HasChanges()) {
					var updatedGroup = await _apiUserGroupsServiceLookups.UpdateUserGroup(envDTO, UserGroupDto.Id, UserGroupChangesList);
					RestUserGroup restUserGroup = new RestUserGroup(restEnv, updatedGroup);
					// The same update message goes to listeners on the group's own Id and to those
					// on AllGroups.
					MessengerInstance.Send(new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateGroup, restUserGroup, UserGroupChangesList), restUserGroup.Id);
					MessengerInstance.Send(new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateGroup, restUserGroup, UserGroupChangesList), UserManagementOption.AllGroups);
				}
				await PostUpdatedSecurityRoles(envDTO, UserGroupDto.Id);
				MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
			}
			catch (Exception e) {
				// The error callback closes this dialog and reopens the editor with a freshly
				// fetched copy of the group.
				var callbackDetails = GetCallbackDetails(envDTO, UserGroupDto.Id);
				string errorMessage = _localizedConstantsService.CANNOT_SAVE_USER;
				MessageBoxHelpers.PopupErrorMessage(callbackDetails, e, errorMessage, ParentWindowId, MessengerInstance);
			}
		}

		/// <summary>
		/// Turns the roles widget's added and removed entries into one change object per role,
		/// reading each entry's Key as project id and Value as role id. For example, added {P1: R1,
		/// P2: R1} and removed {P3: R2} give two posts: R1 with two AddMember updates and R2 with
		/// one RemoveMember. Nothing is posted when both lists are empty.
		/// </summary>
		private async Task PostUpdatedSecurityRoles(EnvironmentDTO envDto, string userGroupId) {
			var rolesAdd = from pr in ProjectsRolesViewModel.AddedRolesList
						   select new { ProjectId = pr.Key, RoleId = pr.Value, User = userGroupId, Action = SecurityRoleUpdateAction.AddMember };
			var rolesRemove = from pr in ProjectsRolesViewModel.RemovedRolesList
							  select new { ProjectId = pr.Key, RoleId = pr.Value, User = userGroupId, Action = SecurityRoleUpdateAction.RemoveMember };

			List<KeyValuePair<string, SecurityRoleRelationshipChangesDTO>> changedRolesList = new List<KeyValuePair<string, SecurityRoleRelationshipChangesDTO>>();
			rolesAdd.Concat(rolesRemove).GroupBy(x => x.RoleId).ForEach((group) => {
				// Create the changes dto to be posted on the server
				SecurityRoleRelationshipChangesDTO newChangedDto = new SecurityRoleRelationshipChangesDTO();
				group.ForEach(item => newChangedDto.UpdateMember(item.ProjectId, item.User, item.Action));
				changedRolesList.Add(new KeyValuePair<string, SecurityRoleRelationshipChangesDTO>(group.Key, newChangedDto));
			});

			if (changedRolesList.Count > 0) {
				// Post the changes on the server
				await PostSecurityRoles(envDto, userGroupId, changedRolesList);
			}
		}

		/// <summary>
		/// ToList starts every post at once. WhenAny then drains them in completion order so every
		/// task is awaited. Cancellations are only logged, while other failures are collected and
		/// rethrown together as an AggregateException after all posts finish.
		/// </summary>
		private async Task PostSecurityRoles(EnvironmentDTO envDTO, string userGroupId, List<KeyValuePair<string, SecurityRoleRelationshipChangesDTO>> changedRolesList) {
			var exceptionList = new List<Exception>();
			List<Task<SecurityRoleDTO>> securityRoleTasks = changedRolesList.Select(secRoleChange =>
				PostSecurityRolesToServer(envDTO, secRoleChange)).ToList();

			while (securityRoleTasks.Any()) {
				Task<SecurityRoleDTO> finished = await Task.WhenAny(securityRoleTasks);
				securityRoleTasks.Remove(finished);
				try {
					await finished;
				}
				catch (OperationCanceledException e) {
					_logger.Debug("Operation Canceled", e);
				}
				catch (Exception e) {
					exceptionList.Add(e);
				}
			}

			if (exceptionList.Any()) {
				throw new AggregateException(exceptionList);
			}
		}

		/// <summary>
		/// Builds the callback run after the error box is dismissed. It always closes this dialog,
		/// and it only reopens an editor when a group id is known.
		/// </summary>
		private Action<WorkstationMessageBoxResult> GetCallbackDetails(EnvironmentDTO envDTO, string userGroupId) {
			return async (WorkstationMessageBoxResult r) => {
				MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
				if (!string.IsNullOrWhiteSpace(userGroupId)) {
					await LoadEditUserGroupWindow(envDTO, userGroupId);
				}
			};
		}

		private async Task LoadEditUserGroupWindow(EnvironmentDTO envDTO, string userGroupId) {
			try {
				UserGroupDTO fetchedUserGroup = await _apiUserGroupsServiceLookups.GetUserGroup(envDTO, userGroupId);
				// The new editor is parented to this dialog's window id, and any fetch failure is
				// shown as a get-info error instead.
				CreateAdministerUserGroupDialogMessage message = new CreateAdministerUserGroupDialogMessage(fetchedUserGroup, SelectedEnvironment as RestEnvironment) {
					ParentWindowId = WindowId
				};
				MessengerInstance.Send(message);
			}
			catch (Exception e) {
				string cannotGetUserGroupInfoMsg = _localizedConstantsService.CANNOT_GET_USER_GROUP_INFO_MESSAGE;
				MessageBoxHelpers.PopupErrorMessage(e, cannotGetUserGroupInfoMsg, ParentWindowId, MessengerInstance);
			}
		}

		private async Task<SecurityRoleDTO> PostSecurityRolesToServer(EnvironmentDTO envDTO, KeyValuePair<string, SecurityRoleRelationshipChangesDTO> securityRoleChange) {
			return await _apiUserGroupsServiceLookups.UpdateSecurityRoleRelationship(envDTO, securityRoleChange.Key, securityRoleChange.Value);
		}

		private RelayCommand _cancelCommand;
		/// <summary>
		/// Sends Cancel rather than Close, so no save or notification happens.
		/// </summary>
		public RelayCommand CancelCommand {
			get {
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(
					() => {
						MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId);
					}));
			}
		}
		#endregion

		/// <summary>
		/// Only a non-blank value starts a search. Clearing the text leaves the previous results in
		/// place.
		/// </summary>
		public string SearchKeyWords {
			get {
				return _searchKeyWords;
			}
			set {
				_searchKeyWords = value;
				if (!string.IsNullOrWhiteSpace(_searchKeyWords)) {
					// Both searches write the shared SearchResultObjectGroups, so the most recent
					// one to finish without cancellation wins.
					GetUserGroupsSearchResults(_cancellationTokenUserGroupsSearch.MutexCancellationToken).RunAsyncNoAwait();
				}
				RaisePropertyChanged(nameof(SearchKeyWords));
			}
		}
		public string SearchMembersKeywords {
			get {
				return _searchMembersKeywords;
			}
			set {
				_searchMembersKeywords = value;
				if (!string.IsNullOrWhiteSpace(_searchMembersKeywords)) {
					GetMembersSearchResults(_cancellationTokenUserUserGroupsSearch.MutexCancellationToken).RunAsyncNoAwait();
				}
				RaisePropertyChanged(nameof(SearchMembersKeywords));
			}
		}

		private bool _isFocused;
		public bool IsFocused {
			get {
				return _isFocused;
			}
			set {
				_isFocused = value;
				RaisePropertyChanged(nameof(IsFocused));
			}
		}
		#region Commands
		private RelayCommand<IUserOrUserGroupDTO> _removeUserGroupFromSelectedListCommand;
		public RelayCommand<IUserOrUserGroupDTO> RemoveUserGroupFromSelectedListCommand {
			get {
				return _removeUserGroupFromSelectedListCommand ?? (_removeUserGroupFromSelectedListCommand = new RelayCommand<IUserOrUserGroupDTO>(
					(IUserOrUserGroupDTO usergroup) => {
						SelectedUserGroups.Remove(usergroup);
						// Clearing the selection does not re-add anything, because the setter
						// ignores null. The removal is logged only in edit mode.
						SelectedUserGroup = null;
						if (IsEditUserGroup) {
							AddUpdatesToList(UserGroupUpdateAction.RemoveMembership, usergroup.Id);
						}
					}));
			}
		}

		private RelayCommand<IUserOrUserGroupDTO> _removeUserAndGroupFromSelectedListCommand;
		public RelayCommand<IUserOrUserGroupDTO> RemoveUserAndGroupFromSelectedListCommand {
			get {
				return _removeUserAndGroupFromSelectedListCommand ?? (_removeUserAndGroupFromSelectedListCommand = new RelayCommand<IUserOrUserGroupDTO>(
					(IUserOrUserGroupDTO userAndUserGroup) => {
						SelectedUserAndUserGroups.Remove(userAndUserGroup);
						// Mirrors the membership removal for the members list, logging
						// RemoveMember only when editing.
						SelectedUserAndUserGroup = null;
						if (IsEditUserGroup) {
							AddUpdatesToList(UserGroupUpdateAction.RemoveMember, userAndUserGroup.Id);
						}
					}));
			}
		}

		private RelayCommand _cleanKeyWordsCommand;
		public RelayCommand CleanKeyWordsCommand {
			get {
				return _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand = new RelayCommand(
					() => {
						// Assigning empty strings starts no searches, since the setters skip blank
						// values.
						SearchKeyWords = string.Empty;
						SearchMembersKeywords = string.Empty;
					}));
			}
		}

		/// <summary>
		/// Removes the Everyone group by its constant Id so it can never be picked as a membership
		/// or member.
		/// </summary>
		private IEnumerable<EVRELORObjectDTO> FilterOutEveryone(IEnumerable<EVRELORObjectDTO> usersOrGroups) {
			return usersOrGroups.Where(r => r.Id != UserManagementConstants.EVERYONE_GROUP_ID);
		}

		private async Task GetUserGroupsSearchResults(CancellationToken token) {
			// Runs inside a ShowBusy scope given a callback that toggles IsSearching. The
			// environment and keywords are checked again because the text may have changed before
			// this ran.
			using (new ShowBusy(WindowId, show => IsSearching = show)) {
				if (SelectedEnvironment != null && !string.IsNullOrWhiteSpace(SearchKeyWords)) {
					// ConfigureAwait(false) means the results may be assigned off the captured
					// context. A cancelled token discards them.
					var result = await _apiUserGroupsServiceLookups.SearchUserGroupsByName((SelectedEnvironment as RestEnvironment).EnvironmentDTO, SearchKeyWords, SearchPattern.ContainsAnyWord, token).ConfigureAwait(false);
					if (!token.IsCancellationRequested) {
						SearchResultObjectGroups = new ObservableCollection<EVRELORObjectDTO>(FilterOutEveryone(result));
					}
				}
			}
		}

		private async Task GetMembersSearchResults(CancellationToken token) {
			// Same flow as the group search, but it also looks up users and uses the members token
			// helper.
			using (new ShowBusy(WindowId, show => IsSearching = show)) {
				if (SelectedEnvironment != null && !string.IsNullOrWhiteSpace(SearchMembersKeywords)) {
					var result = await _apiUserGroupsServiceLookups.SearchUsersAndUserGroupsByName((SelectedEnvironment as RestEnvironment).EnvironmentDTO, SearchMembersKeywords, SearchPattern.ContainsAnyWord, token).ConfigureAwait(false);
					if (!token.IsCancellationRequested) {
						SearchResultObjectGroups = new ObservableCollection<EVRELORObjectDTO>(FilterOutEveryone(result));
					}
				}
			}
		}

		private RelayCommand _focusCommand;
		public RelayCommand FocusCommand {
			get {
				return _focusCommand ?? (_focusCommand = new RelayCommand(
					() => {
						IsFocused = true;
					}));
			}
		}

		private RelayCommand _lostFocusCommand;
		public RelayCommand LostFocusCommand {
			get {
				return _lostFocusCommand ?? (_lostFocusCommand = new RelayCommand(
					() => {
						IsFocused = false;
						// Losing focus also clears both keyword boxes, which starts no new search.
						SearchKeyWords = string.Empty;
						SearchMembersKeywords = string.Empty;
					}));
			}
		}
		#endregion

		#region Validation

		/// <summary>
		/// Triggers asynchronous validation.
		/// </summary>
		private void Validate() {
			// Fire-and-forget. The validation token helper provides the token that decides whether
			// this run's result is still applied.
			ValidateAsync(this._cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
		}

		/// <summary>
		/// The default rules run first, and the slower "IsUserGroupNameAvailable" rule set runs
		/// only when those pass and the name needs checking, replacing the first result. The errors
		/// and both commands' CanExecute, which depends on HasErrors, are refreshed only while the
		/// token is not cancelled.
		/// </summary>
		private async Task ValidateAsync(CancellationToken token) {
			var valResult = _validator.Validate(this);
			if (valResult.IsValid && ShouldGroupNameBeValidated()) {
				valResult = await _validator.ValidateAsync(this, ruleSet: "IsUserGroupNameAvailable");
			}
			if (!token.IsCancellationRequested) {
				UpdateValidationResults(valResult);

				CreateUserGroupCommand.RaiseCanExecuteChanged();
				SaveCommand.RaiseCanExecuteChanged();
			}
		}

		private bool ShouldGroupNameBeValidated() {
			// A new group is always checked. An edited group is checked only when its name differs
			// from the loaded one ignoring case: "Admins" to "admins" skips the check, while
			// "Admins" to "Admins2" runs it.
			return !IsEditUserGroup || (IsEditUserGroup && !UserGroupDto.Name.Equals(GroupNameStored, StringComparison.OrdinalIgnoreCase));
		}
		#endregion
		/// <summary>
		/// Creates the id list for an action on first use, then appends, so repeated actions on one
		/// id add repeated entries.
		/// </summary>
		private void AddUpdatesToList(UserGroupUpdateAction key, string value) {
			List<string> newList;
			if (!GroupsUpdateList.TryGetValue(key, out newList)) {
				newList = new List<string>();
				GroupsUpdateList[key] = newList;
			}
			newList.Add(value);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases all three search and validation token helpers when called from Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				_cancellationTokenHelper.Dispose();
				_cancellationTokenUserUserGroupsSearch.Dispose();
				_cancellationTokenUserGroupsSearch.Dispose();
			}
		}
	}
}
