/*
 * Runs a dialog that either creates a new user or edits an existing one in a REST environment.
 * Initialize picks the mode. Given a user, it loads that user's record, then fetches email
 * addresses, group memberships and security roles concurrently and fills the form from them.
 * Without one, it starts an empty user in the Everyone group. Bound setters write into a private
 * copy of the UserDTO, re-run validation and log field edits in a UserChangesHelper, while group
 * additions and removals collect separately and are merged in at save time. The create and save
 * commands send the user, then per-role membership changes, then close the window and handle the
 * email address, broadcasting messages so other views can refresh; failures show an error box
 * whose callback can reopen the user for editing.
 */
using FluentValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Model.Utils.UserManagement;
using Workstation.Utils;
using Workstation.Utils.Secure;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using SecurityRoleRelationshipChangesDTO = Workstation.Model.DTO.UserManagement.SecurityRoleRelationshipChangesDTO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

#pragma warning disable 1591

namespace Workstation.ViewModel
{
    /// <summary>
    /// Disposable because it owns two SecureString password fields and two CancellationTokenHelper
    /// instances; services, logger, window ids, validator and the projects/roles view model come
    /// from the generic base class.
    /// </summary>
    public class AdministerUserDialogViewModel : AdministerUserMgmtDialogsViewModelBase<AdministerUserDialogViewModel>, IDisposable
    {
        /// <summary>
        /// Kept apart from the base _cancellationTokenHelper so group-search tokens and validation
        /// tokens come from different helpers.
        /// </summary>
        private readonly CancellationTokenHelper _cancellationTokenUserGroupsSearch;
        private readonly IAPIDataServiceActions _apiDataServiceActions;

        /// <summary>
        /// Set to true only by Initialize when an existing user is passed; it decides whether
        /// membership edits are recorded and whether an environment change reloads projects and
        /// roles.
        /// </summary>
        private bool _isEditUser;
        /// <summary>
        /// Collects field edits keyed by UserUpdateAction; ExecuteSaveUser passes it whole to
        /// UpdateUser and to the update message, and only calls the server when it reports changes.
        /// </summary>
        private UserChangesHelper _userInfoChangesList;
        /// <summary>
        /// Invoked once from LoadUserInfo with IsEditUser (true there), after the form fields are
        /// filled but before projects and roles are initialized.
        /// </summary>
        public Action<bool> OnUserLoaded { get; set; }


        /// <summary>
        /// Pending membership edits keyed by AddMembership or RemoveMembership, each holding group
        /// ids in the order they happened; adding G1 then removing it leaves G1 in both lists. Each
        /// list is merged into UserInfoChangesList at save.
        /// </summary>
        private Dictionary<UserUpdateAction, List<string>> GroupsUpdateList { get; } =
            new Dictionary<UserUpdateAction, List<string>>();

        private string _guiTitle = string.Empty;

        private IWorkstationEnvironment _selectedEnvironment;
        private string _emailAccessError;

        private UserDTO _user;

        /// <summary>
        /// Replaced rather than mutated by the Password setter and released in Dispose.
        /// </summary>
        private SecureString _password = new SecureString();

        private SecureString _confirmPassword = new SecureString();

        private TabControlSelection _tabControlSelectedValue;

        private ObservableCollection<EVRELORObjectDTO> _searchResultObjectGroups;


        private IUserOrUserGroupDTO _selectedUserGroup;
        /// <summary>
        /// Starts empty; Initialize replaces it with the Everyone group in create mode or with the
        /// loaded memberships in edit mode.
        /// </summary>
        private ObservableCollection<IUserOrUserGroupDTO> _selectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>();

        private bool _isSearching;

        private string _searchKeyWords = string.Empty;

        /// <summary>
        /// Only stores services and creates the helpers; Initialize must be called before the
        /// dialog is usable.
        /// </summary>
        public AdministerUserDialogViewModel(ILocalizedConstantsService localizedConstantsService,
            IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups, IUserManagementService userManagementService, IAPIDataServiceActions apiDataServiceActions,
            IMessenger messenger, AbstractValidator<AdministerUserDialogViewModel> validator)
        {
            _localizedConstantsService = localizedConstantsService;
            _userManagementService = userManagementService;
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
            _apiDataServiceActions = apiDataServiceActions;
            MessengerInstance = messenger;
            _validator = validator;
            _cancellationTokenHelper = new CancellationTokenHelper();
            _cancellationTokenUserGroupsSearch = new CancellationTokenHelper();
            _userInfoChangesList = new UserChangesHelper(_localizedConstantsService);
        }

        /// <summary>
        /// Returns false when the environment is null or loading the user fails, and true
        /// otherwise; callers use this to decide whether to show the dialog.
        /// </summary>
        public async Task<bool> Initialize(UserDTO userDto, RestEnvironment selectedRestEnvironment)
        {
            if (selectedRestEnvironment == null)
            {
                _logger.Error(@"Cannot open User Editor window because selectedRestEnvironment cannot be null.");
                return false;
            }

            if (userDto != null)
            {
                // IsEditUser must be true before LoadUserInfo assigns SelectedEnvironment,
                // otherwise that setter would start a project/role initialization with no existing
                // roles alongside the one LoadUserInfo runs itself.
                IsEditUser = true;
                try
                {
                    await LoadUserInfo(userDto, selectedRestEnvironment);
                }
                catch (Exception ex)
                {
                    // The close request is sent before the error popup, so the half-loaded dialog
                    // is dismissed and the message is shown against WindowId.
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.CANNOT_GET_USER_INFO_MESSAGE, WindowId,
                        MessengerInstance);
                    return false;
                }
            }
            else
            {
                GuiTitle = _localizedConstantsService.CREATE_NEW_USER_TEXT;
                // In create mode IsEditUser is still false, so this assignment also starts
                // InitializeProjectsAndRoles without awaiting it.
                SelectedEnvironment = selectedRestEnvironment;
                // A new user starts with just the Everyone group; ExecuteCreateUser drops it once
                // any other group is added.
                SelectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>
                {
                    UserManagementConstants.EVERYONE_GROUP_DTO
                };
            }
            return true;
        }

        /// <summary>
        /// Loads the full user first because the three follow-up requests need UserDto.Id. An email
        /// failure is caught inside its own task and turned into EmailAccessError so the rest still
        /// loads, whereas a failure fetching memberships or roles surfaces through Task.WhenAll
        /// into Initialize's catch.
        /// </summary>
        private async Task LoadUserInfo(UserDTO userDto, RestEnvironment selectedRestEnvironment)
        {
            var envDto = selectedRestEnvironment.EnvironmentDTO;

            // The UserDto setter stores a copy of the returned user and clears both password
            // fields.
            UserDto = await _apiUserGroupsServiceLookups.GetUser(envDto, userDto.Id);
            List<DeliveryAddressDTO> emailAddresses = null;
            // Each task writes its result into a captured local; these are read only after
            // Task.WhenAll below, when all writes have finished.
            var getEmailAddressesTask = Task.Run(async () =>
            {
                try 
                {
                    emailAddresses =
                        await _apiUserGroupsServiceLookups.GetUserAddresses(envDto, UserDto.Id);
                }
                catch (Exception e)
                {
                    _logger.Error(@"An error occurred while retrieving email addresses ", e);
                    EmailAccessError = string.Format(_localizedConstantsService.CannotLoadUserEmailAddress, e.Message);
                }
           
            });
         
            var getUserGroupMembershipTask = Task.Run(async () =>
            {
                var userMemberships = await _apiUserGroupsServiceLookups.GetUserMemberships(envDto, UserDto.Id);
                SelectedUserGroups = new ObservableCollection<IUserOrUserGroupDTO>(userMemberships);
            });
            ProjectRoleListDTO userProjectRoleList = null;
            var getUserSecurityRolesTask = Task.Run(async () =>
            {
                userProjectRoleList = await _userManagementService.GetUserSecurityRoles(selectedRestEnvironment, UserDto.Id);
            });


            await Task.WhenAll(getEmailAddressesTask, getUserGroupMembershipTask,getUserSecurityRolesTask);
           
            // The original login is kept so ShouldLoginIdBeValidated can skip the availability
            // check while the login is unchanged.
            LoginIDUserInfo = UserDto.Login;
            GuiTitle = UserDto.Name;
            SelectedEnvironment = selectedRestEnvironment;
            // Only the address flagged as default is kept. Null emailAddresses (failed call) or no
            // default leaves both this and EmailAddress null, which SaveEmailAddress treats as "no
            // saved email".
            SavedDefaultEmailInfo = emailAddresses?.FirstOrDefault(em => em.IsDefault);
            EmailAddress = SavedDefaultEmailInfo?.Address; 
            // Null when the roles call returned null; it is passed on as-is to
            // InitializeProjectsAndRoles.
            var projectRolesList = userProjectRoleList?.ProjectRoleAccess; 

            OnUserLoaded?.Invoke(IsEditUser);

            await InitializeProjectsAndRoles(selectedRestEnvironment, projectRolesList);
            
        }

        #region View Controls Binding

        /// <summary>
        ///     Indicates current users status in edit mode.  If set to false we are in create mode.
        /// </summary>
        public bool IsEditUser
        {
            get { return _isEditUser; }
            private set
            {
                _isEditUser = value;
                RaisePropertyChanged(@"IsEditUser");
            }
        }

        /// <summary>
        /// The same helper instance for the dialog's lifetime; edits accumulate in it until save.
        /// </summary>
        private UserChangesHelper UserInfoChangesList => _userInfoChangesList;

        /// <summary>
        ///     Title of the Window.
        /// </summary>
        public string GuiTitle
        {
            get { return _guiTitle; }
            set
            {
                if (_guiTitle == value)
                {
                    return;
                }
                _guiTitle = value;
                RaisePropertyChanged(@"GuiTitle");
            }
        }

        /// <summary>
        /// Changing the environment in create mode reloads projects and roles without awaiting; in
        /// edit mode LoadUserInfo does that load itself with the user's roles. Validation runs
        /// after every real change.
        /// </summary>
        public IWorkstationEnvironment SelectedEnvironment
        {
            get { return _selectedEnvironment; }
            set
            {
                if ((_selectedEnvironment == value))
                {
                    return;
                }
                _selectedEnvironment = value;
                if (!IsEditUser)
                {
                    InitializeProjectsAndRoles((RestEnvironment)value).RunAsyncNoAwait();
                }
                RaisePropertyChanged(@"SelectedEnvironment");
               
                Validate();
            }
        }

        /// <summary>
        ///     ID that will be used to login.
        /// </summary>
        public string LoginID
        {
            // UserDto creates an empty user on first read, so the setter below always has an
            // object to write into.
            get { return UserDto?.Login; }
            set
            {
                if (UserDto.Login == value)
                {
                    return;
                }
                UserDto.Login = value;
                RaisePropertyChanged(nameof(LoginID));
          
                Validate();
                // Every distinct value typed is passed to Add under ReplaceLogin, whatever the
                // mode.
                UserInfoChangesList.Add(UserUpdateAction.ReplaceLogin, value);
            }
        }

        /// <summary>
        ///     Internal property that only used to keep track of the original login name.
        /// </summary>
        private string LoginIDUserInfo { get; set; }

        /// <summary>
        ///     Full name of the User.
        /// </summary>
        public string FullName
        {
            get { return UserDto?.Name; }
            set
            {
                if (UserDto.Name == value)
                {
                    return;
                }
                UserDto.Name = value;
                RaisePropertyChanged(nameof(FullName));
             
                Validate();
                UserInfoChangesList.Add(UserUpdateAction.ReplaceName, value);
            }
        }

        /// <summary>
        /// Validated but not added to UserInfoChangesList; the address is persisted separately by
        /// SaveEmailAddress after the user update.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return UserDto?.DefaultEmailAddress;
            }
            set
            {
                if (UserDto.DefaultEmailAddress == value)
                {
                    return;
                }
                UserDto.DefaultEmailAddress = value;
                RaisePropertyChanged(nameof(EmailAddress));

                Validate();
            }
        }

        /// <summary>
        /// The default address as loaded from the server; its Id is the target for a later delete
        /// or update and its Address the baseline for comparison.
        /// </summary>
        private DeliveryAddressDTO SavedDefaultEmailInfo { get; set; }

        /// <summary>
        /// Assigned from a worker task in LoadUserInfo; there is no equality check, so every
        /// assignment raises PropertyChanged.
        /// </summary>
        public string EmailAccessError
        {
            get { return _emailAccessError; }
            set
            {
                _emailAccessError = value;
                RaisePropertyChanged(nameof(EmailAccessError));
            }
        }
        /// <summary>
        ///     Flag to set and indicate if the user requires a new Password at next new connection.
        /// </summary>
        public bool RequiresNewPassword
        {
            get { return UserDto.RequiresNewPassword; }
            set
            {
                if (UserDto.RequiresNewPassword == value)
                {
                    return;
                }
                UserDto.RequiresNewPassword = value;
                RaisePropertyChanged(nameof(RequiresNewPassword));
              
                UserInfoChangesList.Add(UserUpdateAction.ReplaceRequiresNewPassword, value);
            }
        }

        /// <summary>
        ///     Flag to set and indicate whether the user can log into a project or not.
        /// </summary>
        public bool IsActiveUser
        {
            get { return UserDto.IsEnabled; }
            set
            {
                if (UserDto.IsEnabled == value)
                {
                    return;
                }
                UserDto.IsEnabled = value;
                RaisePropertyChanged(nameof(IsActiveUser));
               
                UserInfoChangesList.Add(UserUpdateAction.ReplaceIsEnabled, value);
            }
        }

        /// <summary>
        ///     Description to be used for the user.
        /// </summary>
        public string Description
        {
            get { return UserDto.Description; }
            set
            {
                if (UserDto.Description == value)
                {
                    return;
                }
                UserDto.Description = value;
                RaisePropertyChanged(nameof(Description));
           
                UserInfoChangesList.Add(UserUpdateAction.ReplaceDescription, value);
            }
        }

        /// <summary>
        /// The getter lazily creates an empty user so bindings never see null. The setter ignores
        /// null and the same reference, then resets the form's password state to match the new
        /// user.
        /// </summary>
        public UserDTO UserDto
        {
            get
            {
                if (_user == null)
                {
                    _user = new UserDTO(@"", @"");
                }

                return _user;
            }
            set
            {
                if ((_user == value) || (value == null))
                {
                    return;
                }
                // Stores a copy via the copy constructor, so edits in the dialog do not modify the
                // caller's object.
                _user = new UserDTO(value);
                Password.Clear();
                ConfirmPassword.Clear();
                // Encrypts the now-cleared Password, so the user's EncryptedPassword reflects an
                // empty entry until a new password is typed.
                _user.EncryptedPassword = Password.Encrypt();
                RaisePropertyChanged(nameof(LoginID));
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(Password));
                RaisePropertyChanged(nameof(EmailAddress));
                RaisePropertyChanged(nameof(RequiresNewPassword));
                RaisePropertyChanged(nameof(IsActiveUser));
                Validate();
            }
        }

        /// <summary>
        /// Skips values equal to the current one via IsEqualTo. Otherwise it stores the new
        /// SecureString, puts its encrypted form on UserDto and logs that encrypted value under
        /// ReplacePassword.
        /// </summary>
        public SecureString Password
        {
            get { return _password; }
            set
            {
                if (_password.IsEqualTo(value)) return;
                _password = value;
                UserDto.EncryptedPassword = value.Encrypt();
                Validate();
                UserInfoChangesList.Add(UserUpdateAction.ReplacePassword, UserDto.EncryptedPassword);
                return;
            }
        }

        /// <summary>
        /// Only stored and used by validation; it is never sent to the server.
        /// </summary>
        public SecureString ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                if (_confirmPassword.IsEqualTo(value)) return;
                _confirmPassword = value;
                
                Validate();
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns early when disposing is false; with true it releases the password strings and
        /// both cancellation helpers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            Password.Dispose();
            _password.Dispose();
            ConfirmPassword.Dispose();
            _confirmPassword.Dispose();
            _cancellationTokenHelper.Dispose();
            _cancellationTokenUserGroupsSearch.Dispose();
        }

        public TabControlSelection TabControlSelectedValue
        {
            get { return _tabControlSelectedValue; }
            set
            {
                if (_tabControlSelectedValue == value)
                {
                    return;
                }

                _tabControlSelectedValue = value;
                RaisePropertyChanged(nameof(TabControlSelectedValue));
            }
        }

        /// <summary>
        /// Replaced wholesale by each completed search; no equality check.
        /// </summary>
        public ObservableCollection<EVRELORObjectDTO> SearchResultObjectGroups
        {
            get { return _searchResultObjectGroups; }
            set
            {
                _searchResultObjectGroups = value;
                RaisePropertyChanged(nameof(SearchResultObjectGroups));
            }
        }


        /// <summary>
        /// Doubles as the "add group" action. A non-null group whose Id is not yet selected is
        /// appended, and in edit mode also logged as AddMembership. For example, picking G2 when
        /// {Everyone, G1} is shown gives {Everyone, G1, G2}, while picking G1 again changes
        /// nothing. Null just clears the selection.
        /// </summary>
        public IUserOrUserGroupDTO SelectedUserGroup
        {
            get { return _selectedUserGroup; }
            set
            {
                _selectedUserGroup = value;

                if (_selectedUserGroup != null &&
                    SelectedUserGroups.All(u => u.Id != _selectedUserGroup.Id))
                {
                    SelectedUserGroups.Add(_selectedUserGroup);
                    RaisePropertyChanged(nameof(SelectedUserGroups));
                    if (IsEditUser)
                    {
                        AddUpdatesToList(UserUpdateAction.AddMembership, value.Id);
                    }
                }
                RaisePropertyChanged(nameof(SelectedUserGroup));
            }
        }

        public ObservableCollection<IUserOrUserGroupDTO> SelectedUserGroups
        {
            get { return _selectedUserGroups; }
            set
            {
                _selectedUserGroups = value;

                RaisePropertyChanged(nameof(SelectedUserGroups));
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                RaisePropertyChanged(nameof(IsSearching));
            }
        }

        /// <summary>
        ///     All logic to create the user including setting the email address.
        /// </summary>
        public RelayCommand CreateUserCommand =>
            _createUserCommand ?? (_createUserCommand = new RelayCommand(async () =>
                                                                               {await ExecuteCreateUser().RunModal(WindowId, MessengerInstance);}, () => !HasErrors));


        /// <summary>
        /// Commands are created lazily on first access. Create and Save are enabled only while
        /// HasErrors is false, and ValidateAsync refreshes that state after each validation.
        /// </summary>
        private RelayCommand _createUserCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Creates the user, posts role changes and closes the window, then tries to add the email
        /// address, where failure only gives a warning. It then broadcasts AddUser and sends a
        /// welcome email only if an address was created. Any earlier failure shows an error box
        /// whose callback reopens the user in edit mode when creation itself succeeded.
        /// </summary>
        private async Task ExecuteCreateUser()
        {
            var restEnv = SelectedEnvironment as RestEnvironment;
            var envDTO = restEnv.EnvironmentDTO;
            UserDTO user = null;
            try
            {
                // With {Everyone, G1}, Everyone is removed and Memberships becomes [G1]. With only
                // Everyone, Memberships is left untouched. The Cast needs each remaining item to
                // be a UserGroupDTO; otherwise it throws into the outer catch.
                if (SelectedUserGroups.Any(g => !g.Equals(UserManagementConstants.EVERYONE_GROUP_DTO)))
                {
                    SelectedUserGroups.Remove(UserManagementConstants.EVERYONE_GROUP_DTO);
                    UserDto.Memberships = SelectedUserGroups.Cast<UserGroupDTO>().ToList();
                }

                // From here on the server's returned user supplies the Id used for roles, address
                // and messages.
                user = await _apiUserGroupsServiceLookups.CreateUser(envDTO, UserDto);

                await PostUpdatedSecurityRoles(envDTO, user.Id);
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                // Starts empty so that a failed address creation leaves it empty and skips the
                // welcome email below.
                var deliveryAddressList = new List<DeliveryAddressDTO>();
                try
                {
                    deliveryAddressList = await _apiUserGroupsServiceLookups.CreateUserAddress(envDTO, user.Id, user.Id, UserDto.DefaultEmailAddress, true,
                        EmailDeviceType.GENERIC_EMAIL, AddressDeliveryMode.EMAIL);
                }
                catch (Exception ex)
                {
                    MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.CannotCreateUserEmailAddress, null, MessengerInstance, ex.Message, MessageBoxImage.Warning);
                }

                var restUser = new RestUser(restEnv, user);

                var message = new UserManagementDataOperationMessage(UserManagementObjectAction.AddUser, restUser);
                // Sent once on the all-users channel and once per membership group id from the
                // server's response, so views listening on either token receive the new user.
                MessengerInstance.Send(message, UserManagementOption.AllUsers);

                if (user.Memberships != null)
                {
                    foreach (var membership in user.Memberships)
                    {
                        MessengerInstance.Send(message, membership.Id);
                    }
                }
                if (!deliveryAddressList.IsEmpty())
                {
                    await SendWelcomeEmail(restEnv, envDTO, user);
                }
            }
            catch (Exception ex)
            {
                // user is still null if CreateUser itself threw, so the callback then only closes
                // the window; if creation succeeded and a later step failed, the callback reopens
                // that user.
                var callback = GetCallbackDetails(envDTO,user?.Id);
                var message = _localizedConstantsService.CANNOT_CREATE_NEW_USER;
                MessageBoxHelpers.PopupErrorMessage(callback, ex, message, ParentWindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Has its own catch, so a mail failure shows its own error box without undoing the already
        /// created user. The mail body is built from the dialog's UserDto and the environment.
        /// </summary>
        private async Task SendWelcomeEmail(RestEnvironment restEnv, EnvironmentDTO envDTO, UserDTO user)
        {
            try
            {
                var subject = _localizedConstantsService.EMAIL_NEW_USER_CREATED_SUBJECT;
                await _apiDataServiceActions.SendEmail(envDTO, new List<string> { user.Id }, EmailNotificationType.USER_CREATION, subject,
                  SendEmailHelper.GenerateUserCreationEmailContent(subject, UserDto, restEnv));
            }
            catch (Exception ex)
            {
                var callback = GetCallbackDetails(envDTO, user.Id);
                var message = _localizedConstantsService.CANNOT_SEND_NEW_USER_EMAIL;
                MessageBoxHelpers.PopupErrorMessage(callback, ex, message, ParentWindowId, MessengerInstance);
            }
        }

        /// <summary>
        ///     All logic to update the user including setting the email address.
        /// </summary>
        public RelayCommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new RelayCommand(async () =>
                                                                   {await ExecuteSaveUser().RunModal(WindowId, MessengerInstance);}, () => !HasErrors));

        /// <summary>
        /// Merges pending membership edits into the change list and sends UpdateUser only if
        /// something changed, broadcasting on the user's id. It always posts role changes. It then
        /// closes the window and saves the email, where email failure is just a warning; any
        /// earlier failure shows an error box whose callback reopens the user.
        /// </summary>
        private async Task ExecuteSaveUser()
        {
            var restEnv = SelectedEnvironment as RestEnvironment;
            var envDTO = restEnv.EnvironmentDTO;
            try
            {
                // Each key's whole id list is added as one entry, e.g. AddMembership with [G1,
                // G2].
                GroupsUpdateList.ForEach(g =>
                {
                    UserInfoChangesList.Add(g.Key,g.Value);
                });
                if (UserInfoChangesList.HasChanges())
                {
                    await _apiUserGroupsServiceLookups.UpdateUser(envDTO, UserDto.Id, UserInfoChangesList);

                    var restUser = new RestUser(restEnv, UserDto);

                    MessengerInstance.Send(
                        new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateUser, restUser,
                            UserInfoChangesList), restUser.Id);
                }
                await PostUpdatedSecurityRoles(envDTO, UserDto.Id);
                try
                {
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                    await SaveEmailAddress(envDTO);
                }
                catch (Exception ex)
                {
                    MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.CannotUpdateUserEmailAddress, null, MessengerInstance, ex.Message, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                var callback = GetCallbackDetails(envDTO, UserDto.Id);
                var message = _localizedConstantsService.CANNOT_SAVE_USER;
                MessageBoxHelpers.PopupErrorMessage(callback, ex, message, ParentWindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// Compares the saved default address with the form value, treating blank as empty. Saved
        /// "a@x" and new "" deletes the saved address by its Id. No saved address and new "b@x"
        /// creates it. Saved "a@x" and new "c@x" updates the saved Id. "A@x" against "a@x" or both
        /// blank does nothing. New or updated addresses are sent lower-cased.
        /// </summary>
        private async Task SaveEmailAddress(EnvironmentDTO envDTO)
        {
            var savedEmailId = string.Empty;
            var currentEmail = string.Empty;
            if (SavedDefaultEmailInfo != null)
            {
                savedEmailId = SavedDefaultEmailInfo.Id;
                currentEmail = SavedDefaultEmailInfo.Address;
            }
            var newEmail = UserDto?.DefaultEmailAddress;
            var isNewEmailEmpty = string.IsNullOrWhiteSpace(newEmail);
            var isCurrentEmailEmpty = string.IsNullOrWhiteSpace(currentEmail);

            if (isNewEmailEmpty != isCurrentEmailEmpty)
            {
                if (isNewEmailEmpty)
                {
                    await _apiUserGroupsServiceLookups.DeleteUserAddress(envDTO, UserDto.Id, savedEmailId);
                }
                else
                {
                    await _apiUserGroupsServiceLookups.CreateUserAddress(envDTO, UserDto.Id, UserDto.Id, newEmail.ToLower(), true,
                        EmailDeviceType.GENERIC_EMAIL, AddressDeliveryMode.EMAIL);
                }
            }
            else if (!isNewEmailEmpty && !newEmail.Equals(currentEmail, StringComparison.OrdinalIgnoreCase))
            {
                await _apiUserGroupsServiceLookups.UpdateUserAddress(envDTO, UserDto.Id, savedEmailId, UserDto.Id, newEmail.ToLower(), true,
                        EmailDeviceType.GENERIC_EMAIL, AddressDeliveryMode.EMAIL);
            }

        }

        /// <summary>
        /// AddedRolesList and RemovedRolesList pair a project Id (Key) with a role Id (Value). Both
        /// adds and removes are grouped by role, so each role gets one request. For example, adding
        /// role R in projects P1 and P2 and removing it in P3 gives a single DTO for R with three
        /// member updates.
        /// </summary>
        private async Task PostUpdatedSecurityRoles(EnvironmentDTO envDTO, string userId)
        {
            // Both lists come from the projects/roles view model and hold what changed in the
            // dialog, not the user's full role set.
            var moveToRoles = ProjectsRolesViewModel.AddedRolesList;

            var userRolesList = ProjectsRolesViewModel.RemovedRolesList;

            var moveToRolesForUser = moveToRoles.Select(pr => new
            {
                RoleId = pr.Value,
                ProjectId = pr.Key,
                User = userId,
                Action = SecurityRoleUpdateAction.AddMember
            });

            var removeUserRolesForUser = userRolesList.Select(pr => new
            {
                RoleId = pr.Value,
                ProjectId = pr.Key,
                User = userId,
                Action = SecurityRoleUpdateAction.RemoveMember
            });

            var changedRolesList = new List<KeyValuePair<string, SecurityRoleRelationshipChangesDTO>>();
            // Adds are concatenated before removes, so within each role group the adds reach
            // UpdateMember first.
            moveToRolesForUser.Concat(removeUserRolesForUser).GroupBy(x => x.RoleId).ForEach(group =>
            {
                var newChangedDto = new SecurityRoleRelationshipChangesDTO();

                group.ForEach(item =>
                {
                    newChangedDto.UpdateMember(item.ProjectId, item.User, item.Action);
                });

                changedRolesList.Add(new KeyValuePair<string, SecurityRoleRelationshipChangesDTO>(group.Key, newChangedDto));
            });

            // With no added or removed roles no request is sent, which is why ExecuteSaveUser can
            // call this unconditionally.
            if (changedRolesList.Count > 0)
            {
                await PostSecurityRoles(envDTO, userId, changedRolesList);
            }
        }
        /// <summary>
        /// All role requests start at once. The WhenAny loop then drains them in completion order
        /// so every failure is collected instead of stopping at the first. Cancellations are only
        /// logged; any other failures are thrown together as an AggregateException, which the
        /// calling command's catch reports. Returned roles are discarded.
        /// </summary>
        private async Task PostSecurityRoles(EnvironmentDTO envDTO, string userId, List<KeyValuePair<string, SecurityRoleRelationshipChangesDTO>> changedRolesList)
        {
            List<Exception> exceptionList = new List<Exception>();
            // ToList forces every request to start now; a lazy Select would start them only during
            // enumeration.
            var secRoleTasks = changedRolesList.Select(item => PostSecurityRolesToServer(envDTO, item)).ToList();
            while (secRoleTasks.Any())
            {
                Task<SecurityRoleDTO> postRolesTask = await Task.WhenAny(secRoleTasks);
                secRoleTasks.Remove(postRolesTask);

                try
                {
                    SecurityRoleDTO dto = await postRolesTask;
                }
                catch (OperationCanceledException ex)
                {
                    _logger.Debug(message: @"Operation Canceled", exception: ex);
                }
                catch (Exception ex)
                {
                    exceptionList.Add(ex);
                }
            }
            if (exceptionList.Any())
            {
                throw new AggregateException(exceptionList);
            }
        }

        /// <summary>
        /// Builds the error-box callback. It ignores the button result, closes this dialog and,
        /// when a user id is known, opens a fresh edit dialog for that user.
        /// </summary>
        private Action<WorkstationMessageBoxResult> GetCallbackDetails(EnvironmentDTO envDTO, string userId)
        {
            return async r =>
            {
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    await LoadEditUserWindow(envDTO, userId);
                }
            };
        }

        /// <summary>
        /// Fetches the current server copy of the user and requests a new edit dialog for it in the
        /// current environment, with this window as parent; a lookup failure becomes an error box.
        /// </summary>
        private async Task LoadEditUserWindow(EnvironmentDTO envDTO, string userId)
        {
            try
            {
                var user = await _apiUserGroupsServiceLookups.GetUser(envDTO,userId);
                var message = new CreateAdministerUserDialogMessage(user, SelectedEnvironment as RestEnvironment)
                { ParentWindowId = WindowId };
                MessengerInstance.Send(message);
            }
            catch (Exception ex)
            {
                var message = _localizedConstantsService.CANNOT_GET_USER_INFO_MESSAGE;
                MessageBoxHelpers.PopupErrorMessage(ex, message, ParentWindowId, MessengerInstance);
            }
        }
        
        /// <summary>
        /// Sends one role's relationship changes, keyed by role id, and returns the server's
        /// updated role.
        /// </summary>
        private async Task<SecurityRoleDTO> PostSecurityRolesToServer(EnvironmentDTO envDTO,
           KeyValuePair<string, SecurityRoleRelationshipChangesDTO> securityRoleChange)
        {
            var role = await _apiUserGroupsServiceLookups.UpdateSecurityRoleRelationship(envDTO, securityRoleChange.Key,
               securityRoleChange.Value);
            return role;
        }

        /// <summary>
        ///     Cancel the create Or Update User action.
        /// </summary>
        public RelayCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand =
                new RelayCommand(() => MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Cancel), WindowId)));

        #endregion

        #region Validation Code

        /// <summary>
        /// Starts validation without awaiting, so callers return immediately and the result arrives
        /// later.
        /// </summary>
        private void Validate()
        {
            ValidateAsync(_cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
        }

        /// <summary>
        /// The synchronous rules run first. Only when they pass and the login needs checking does
        /// the "IsLoginIDAvailable" rule set run, and its result replaces the first one. Results
        /// and command states are applied only if the token is not cancelled by then.
        /// </summary>
        private async Task ValidateAsync(CancellationToken token)
        {
            var baseResults = _validator.Validate(this);
            if (baseResults.IsValid && ShouldLoginIdBeValidated())
            {
                baseResults = await _validator.ValidateAsync(this, ruleSet: @"IsLoginIDAvailable");
            }

            if (!token.IsCancellationRequested)
            {
                UpdateValidationResults(baseResults);
                CreateUserCommand.RaiseCanExecuteChanged();
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        ///     This method determines if the new Login ID should be validated.  We only need to validate it
        ///     when it is a new Login ID or updating and existing one.
        /// </summary>
        /// <returns>true if the LoginID needs validation.  Otherwise false.</returns>
        private bool ShouldLoginIdBeValidated()
        {
            // Create mode always checks. In edit mode, changing "JDoe" to "jdoe" skips the check
            // because the comparison ignores case, while "jdoe2" triggers it.
            return (!IsEditUser) || (IsEditUser && !UserDto.Login.Equals(LoginIDUserInfo, StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        /// <summary>
        /// Gets or creates the list for the action and appends the id; duplicates are kept.
        /// </summary>
        private void AddUpdatesToList(UserUpdateAction key, string value)
        {
            List<string> group;
            if (!GroupsUpdateList.TryGetValue(key, out group))
            {
                group = new List<string>();
                GroupsUpdateList[key] = group;
            }
            group.Add(value);
        }

        /// <summary>
        /// A non-blank value starts a search without awaiting; a blank value, such as from the
        /// clear or lost-focus commands, starts none and leaves the previous results in place.
        /// </summary>
        public string SearchKeyWords
        {
            get { return _searchKeyWords; }
            set
            {
                _searchKeyWords = value;
                if (!string.IsNullOrWhiteSpace(_searchKeyWords))
                {
                    GetSearchResults(_cancellationTokenUserGroupsSearch.MutexCancellationToken).RunAsyncNoAwait();
                }
                RaisePropertyChanged(nameof(SearchKeyWords));
            }
        }

        /// <summary>
        /// Does nothing without an environment. Otherwise it matches groups containing any of the
        /// keywords, and IsSearching is set through the ShowBusy callback, whose object is disposed
        /// when the search ends or throws.
        /// </summary>
        private async Task GetSearchResults(CancellationToken token)
        {
            using (new ShowBusy(WindowId, show => IsSearching = show))
            {
                if (SelectedEnvironment != null)
                {
                    var results = await _apiUserGroupsServiceLookups.SearchUserGroupsByName(
                                  ((SelectedEnvironment as RestEnvironment).EnvironmentDTO), SearchKeyWords,
                                  SearchPattern.ContainsAnyWord, token).ConfigureAwait(false);

                    // A result is shown only if its token was not cancelled during the search.
                    if (!token.IsCancellationRequested)
                    {
                        SearchResultObjectGroups = new ObservableCollection<EVRELORObjectDTO>(results);
                    }
                }
            }
        }

        private bool _isFocused;

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged(nameof(IsFocused));
            }
        }
        private RelayCommand<UserGroupDTO> _removeFromSelectedListCommand;

        /// <summary>
        /// Removes the group from the shown list and resets SelectedUserGroup to null, which for
        /// null only raises a change notification; in edit mode the removal is logged as
        /// RemoveMembership.
        /// </summary>
        public RelayCommand<UserGroupDTO> RemoveFromSelectedListCommand
        {
            get
            {
                return _removeFromSelectedListCommand ?? (_removeFromSelectedListCommand = new RelayCommand<UserGroupDTO>(
                    usergroup =>
                    {
                        SelectedUserGroups.Remove(usergroup);
                        SelectedUserGroup = null;

                        if (IsEditUser)
                        {
                            AddUpdatesToList(UserUpdateAction.RemoveMembership, usergroup.Id);
                        }
                    }));
            }
        }

        private RelayCommand _cleanKeyWordsCommand;

        public RelayCommand CleanKeyWordsCommand
        {
            // Setting an empty string clears the box without starting a search.
            get { return _cleanKeyWordsCommand ?? (_cleanKeyWordsCommand = new RelayCommand(() => SearchKeyWords = string.Empty)); }
        }

        private RelayCommand _focusCommand;

        public RelayCommand FocusCommand
        {
            get { return _focusCommand ?? (_focusCommand = new RelayCommand(() => IsFocused = true)); }
        }

        private RelayCommand _lostFocusCommand;

        public RelayCommand LostFocusCommand
        {
            get
            {
                // Losing focus clears both the focus flag and the keywords, and the empty keywords
                // start no search.
                return _lostFocusCommand ?? (_lostFocusCommand = new RelayCommand(() =>
                {
                    IsFocused = false;
                    SearchKeyWords = string.Empty;
                }));
            }
        }
    }
}
