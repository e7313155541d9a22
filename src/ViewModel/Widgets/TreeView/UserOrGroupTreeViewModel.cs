/*
 * Represents a user or user group as a tree node. Group nodes load their members on demand through
 * the user-management service, while user nodes never have children. Every node listens on the
 * messenger for UserManagementDataOperationMessage under its own object Id. Group nodes also
 * listen without a token and apply add and delete operations to their loaded children. Messages
 * that come from another environment are ignored. Membership changes in an update are sent on as
 * UpdateGroup messages addressed by group name. Children sort with groups first, then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.Common;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Utils.UserManagement;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Widgets.TreeView
{
    public class UserOrGroupTreeViewModel : TreeViewItemViewModel, IComparable<UserOrGroupTreeViewModel>
    {
        private             RestEnvironment        _restEnvironment;
        private             IUserManagementService _userManagementService;
        private             ILocalizedConstantsService _constantsService;

        private RelayCommand _showUserInfoCommand;
        /// <summary>
        /// The messenger is optional; when it is null, the base class's MessengerInstance is used.
        /// Child nodes created in LoadChildren pass none, so they rely on that default.
        /// </summary>
        public UserOrGroupTreeViewModel(IUserManagementService userManagementService, RestEnvironment restEnvironment, IWorkstationObject userOrGroup, ILocalizedConstantsService constantsService, string windowId, IMessenger messenger = null) : base(null, userOrGroup)
        {
            _restEnvironment = restEnvironment;
            _userManagementService = userManagementService;
            _constantsService = constantsService;
            WindowId = windowId;

            if (messenger != null)
            {
                MessengerInstance = messenger;
               
            }

            // Clears any registrations this instance already has for the message type before the
            // registrations below are added.
            MessengerInstance.Unregister<UserManagementDataOperationMessage>(this);

            // A user gets an empty child list, so HasDummyChild is false and no expander appears.
            // A group keeps the base class's dummy child, so expanding it triggers LoadChildren.
            if (WorkstationObject.Subtype == ObjectSubtype.User)
            { 
                // initialize Children to an empty list -- no expander arrow in tree node
               Children = new System.Windows.Data.ListCollectionView(new List<TreeViewItemViewModel>());
            }
            else // user group
            {
                // Register for user or group related operations (add/delete users&groups)
                MessengerInstance.Register<UserManagementDataOperationMessage>(this, (workstationObjects) => { SyncWorkStationObjectOperation(workstationObjects);});
            }

            // Register for user or group related operations(edit current user&group definition)
            MessengerInstance.Register<UserManagementDataOperationMessage>(this, WorkstationObject.Id, (workstationObject) => { SyncWorkStationObjectOperation(workstationObject);});
        }

        public string Name => WorkstationObject.Name;
        public ObjectSubtype SubType => WorkstationObject.Subtype;

        /// <summary>
        /// The base setter raises WorkstationObject only when the reference changes. Name is raised
        /// explicitly because it is read from the object.
        /// </summary>
        public void Update(IWorkstationObject userOrGroup)
        {
            WorkstationObject = userOrGroup;
            RaisePropertyChanged("Name");
        }

        public  RelayCommand ShowUserInfoCommand
        {
            get
            {
                return _showUserInfoCommand ?? (_showUserInfoCommand = new RelayCommand(() =>
                {
                    OpenUserInfoEditor();
                }, CanEditUser));
            }
        }

        /// <summary>
        /// Groups always give false, so ShowUserInfoCommand is disabled for them. Users also need
        /// the ManageUserAndGroup permission.
        /// </summary>
        private bool CanEditUser()
        {
            return WorkstationObject.Subtype == ObjectSubtype.User && WorkstationObject.CanPerformAction(PermissibleActions.ManageUserAndGroup);
        }

        private void OpenUserInfoEditor()
        {
            // The dialog request carries the environment, the parent window id and the user's DTO.
            // It is sent without a token.
            CreateAdministerUserDialogMessage msg = new CreateAdministerUserDialogMessage();
            msg.SelectedEnvironment = _restEnvironment;
            msg.ParentWindowId = WindowId;
            var usr = WorkstationObject as RestUser;
            msg.UserDto = usr.UserDTO;
            MessengerInstance.Send(msg);
        }

        private void OpenUserGroupInfoEditor()
        {
            CreateAdministerUserGroupDialogMessage msg = new CreateAdministerUserGroupDialogMessage();
            msg.SelectedEnvironment = _restEnvironment;
            msg.ParentWindowId = WindowId;
            var grp = WorkstationObject as RestUserGroup;
            msg.UserGroupDto = grp.GroupDTO;
            MessengerInstance.Send(msg);
        }


        /// <summary>
        /// Chooses the user or group editor by subtype; any other subtype does nothing.
        /// </summary>
        private void OpenEditor()
        {
            if (WorkstationObject.Subtype == ObjectSubtype.User)
            {
                OpenUserInfoEditor();
            }
            else if (WorkstationObject.Subtype == ObjectSubtype.Group)
            {
                OpenUserGroupInfoEditor();
            }
        }

        private RelayCommand _showUserOrGroupInfoCommand;
        public RelayCommand ShowUserOrGroupInfoCommand
        {
            get
            {
                // Unlike ShowUserInfoCommand, this command has no CanExecute check, so it is
                // always enabled.
                return _showUserOrGroupInfoCommand ?? (_showUserOrGroupInfoCommand = new RelayCommand(OpenEditor));
            }
        }

        /// <summary>
        /// Runs when a group is first expanded (the base IsExpanded setter removes the dummy child
        /// and calls it) and again when UpdateUserGroup sees member changes. The backing List is
        /// cleared directly, which depends on Children wrapping a
        /// List&lt;TreeViewItemViewModel&gt;, as both constructors create.
        /// </summary>
        protected override async Task LoadChildren()
        {
            try
            {

                ((List<TreeViewItemViewModel>)Children.SourceCollection).Clear();

                // The node is treated as a RestUserGroup; each returned member becomes a new node
                // sharing this node's service, environment, constants and window id.
                List<IWorkstationObject> children = await _userManagementService.GetUserGroupMembers(_restEnvironment, WorkstationObject as RestUserGroup);

                // A group with no members keeps an empty list. Raising HasChildren afterwards lets
                // the view drop the expander.
                if (children.Count > 0)
                {
                    // add the real children
                    List<UserOrGroupTreeViewModel> treeNodes =
                        children.Select(
                                p => new UserOrGroupTreeViewModel(this._userManagementService, _restEnvironment, p, _constantsService, WindowId))
                            .ToList();

                    // sort users/new org units alphabetically
                    treeNodes.Sort();

                    // The nodes are added after sorting, so they arrive ordered by CompareTo:
                    // groups first, then by name.
                    Children.AddItems(treeNodes);
                }

                RaisePropertyChanged("HasChildren");

            }
            catch (Exception ex)
            {
                // If the fetch fails, the children already cleared stay empty and the error is
                // shown in a popup instead of being thrown.
                string message = String.Format(_constantsService.GET_GROUP_MEMBERS_FAILED);
                MessageBoxHelpers.PopupErrorMessage(ex, message);
            }
        }


        /// <summary>
        /// Handles both registrations (the token-less one for groups and the Id-token one), so
        /// every operation type passes through here. The first source object decides the
        /// environment. For example, a node in environment A that gets an AddUser message from
        /// environment B returns at once, as it does when SourceList is null or empty.
        /// </summary>
        private async void SyncWorkStationObjectOperation(UserManagementDataOperationMessage objectOperation)
        {
            var source = objectOperation.SourceList?.FirstOrDefault();
            if (source == null || source.GetEnvironment()?.UniqueId != _restEnvironment?.UniqueId)
            {
                return;
            }

            try
            { 
                switch (objectOperation.OperationType)
                {
                    // While the dummy child is still present, members have not been loaded and
                    // will be fetched fresh on expand, so there is nothing to remove.
                    case UserManagementObjectAction.DeleteUsers:
                    {
                        if (!HasDummyChild)
                        {
                            // delete users from the children collection
                            var childrenList = Children.SourceCollection.Cast<UserOrGroupTreeViewModel>();

                            // Removes every loaded child whose Id matches any entry in SourceList;
                            // entries with no matching child are skipped.
                            objectOperation.SourceList.ForEach(
                                (sourceObject) =>
                                {
                                    var userToDelete = childrenList.FirstOrDefault(
                                        (p) => p.WorkstationObject?.Id == sourceObject.Id);

                                    if (userToDelete != null)
                                        Children.Remove(userToDelete);
                                });

                            RaisePropertyChanged("HasChildren");
                        }
                        break;
                    }
                    // Single deletes match only the first source object.
                    case UserManagementObjectAction.DeleteUser:
                    case UserManagementObjectAction.DeleteGroup:
                    {
                        if (!HasDummyChild)
                        {
                            var users = Children.SourceCollection.Cast<UserOrGroupTreeViewModel>();
                            var userToDelete = users.FirstOrDefault((p) => p.WorkstationObject?.Id == source.Id);
                            if (userToDelete != null)
                            {
                                Children.Remove(userToDelete);
                                RaisePropertyChanged("HasChildren");
                            }
                        }

                        break;
                    }
                    // Adds a child built from the source object and the source's environment, but
                    // only once the members have been loaded.
                    case UserManagementObjectAction.AddUser:
                    case UserManagementObjectAction.AddGroup:
                    {
                        if (!HasDummyChild)
                        {
                            Children.AddItem(new UserOrGroupTreeViewModel(this._userManagementService, source.GetEnvironment() as RestEnvironment, source, _constantsService, WindowId));
                            RaisePropertyChanged("Children");
                            RaisePropertyChanged("HasChildren");
                        }

                        break;
                    }

                    case UserManagementObjectAction.UpdateUser:
                    {
                        UpdateUser(objectOperation, source);

                        break;
                    }
                    case UserManagementObjectAction.UpdateGroup:
                    {
                        await UpdateUserGroup(objectOperation, source);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while syncing is logged with the message and not shown to the user.
                _logger.Error($"Error while synching views:{objectOperation}\n", ex);
            }
        }

        /// <summary>
        /// Applies a user edit: definition changes replace this node's object. Each changed group
        /// name is then forwarded as a separate UpdateGroup message.
        /// </summary>
        private void UpdateUser(UserManagementDataOperationMessage objectOperation, IWorkstationObject source)
        {
            if (objectOperation.UserChanges.HasDefinitionChanges)
            {
                Update(source);
            }

            // name of groups the user belongs to changed
            if (objectOperation.UserChanges.MembershipChanges != null && 
                objectOperation.UserChanges.MembershipChanges.Count > 0)
            {
                foreach (string groupName in objectOperation.UserChanges.MembershipChanges)
                {
                    // send a message to each group controller to update out list
                    UserGroupChangesHelper groupChangesHelper = new UserGroupChangesHelper(_constantsService);
                    // Each group gets its own helper holding a single AddMember entry for that
                    // group name.
                    groupChangesHelper.Add(UserGroupUpdateAction.AddMember, groupName);

                    UserManagementDataOperationMessage opsMsg = new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateGroup, source, groupChangesHelper);
                    // The group name is the token, so only nodes registered under a matching token
                    // receive it; each node registers under its object's Id.
                    MessengerInstance.Send(opsMsg, groupName);
                }
            }
        }

        /// <summary>
        /// Member changes reload the sub-tree only if it is already loaded; an unexpanded group
        /// fetches fresh members when first expanded.
        /// </summary>
        private async Task UpdateUserGroup(UserManagementDataOperationMessage objectOperation, IWorkstationObject source)
        {
            if (objectOperation.GroupChanges.HasDefinitionChanges)
            {
                Update(source);
            }

            if (objectOperation.GroupChanges.HasMembersChanges && !HasDummyChild)
            {
                // this will recel the sub-tree from current scratch
                await LoadChildren();
            }

            // name of groups the user belongs to changed
            if (objectOperation.GroupChanges.MembershipChanges != null &&
                objectOperation.GroupChanges.MembershipChanges.Count > 0)
            {
                // Forwarded the same way as in UpdateUser: one UpdateGroup message per changed
                // group name, with that name as the token.
                foreach (string groupName in objectOperation.GroupChanges.MembershipChanges)
                {
                    // send a message to each group controller to update out list
                    UserGroupChangesHelper groupChangesHelper = new UserGroupChangesHelper(_constantsService);
                    groupChangesHelper.Add(UserGroupUpdateAction.AddMember, groupName);

                    UserManagementDataOperationMessage opsMsg = new UserManagementDataOperationMessage(UserManagementObjectAction.UpdateGroup, source, groupChangesHelper);
                    MessengerInstance.Send(opsMsg, groupName);
                }
            }
        }

        /// <summary>
        /// Nodes of the same object type compare by name. Otherwise a UserGroup comes first; for
        /// example, group "Zeta" against user "Adam" returns -1.
        /// </summary>
        public int CompareTo(UserOrGroupTreeViewModel other)
        {
            if (WorkstationObject.WorkstationObjectType.Equals(other.WorkstationObject.WorkstationObjectType))
            {
                return Name.CompareTo(other.Name);
            }
            return WorkstationObject.WorkstationObjectType == ClientObjectType.UserGroup ? -1 : 1;
        }


    }
}
