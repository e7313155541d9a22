/*
 * Carries a user-management action and the objects it applies to, optionally with detail of group
 * or user changes. Every constructor sets the action and a source list. At most one of
 * GroupChanges and UserChanges is set, depending on the overload, and the other stays null. The
 * setters are private, so the references are fixed after construction.
 */
using System.Collections.Generic;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.Model.Common;
using Workstation.Model.Utils.UserManagement;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.Classes
{
    public class UserManagementDataOperationMessage
    {
        #region Constructor
        public UserManagementDataOperationMessage(UserManagementObjectAction operation, IWorkstationObject source)
        {
            OperationType = operation;
            // A null source still yields a one-item list, containing null.
            SourceList = new List<IWorkstationObject>() { source };
        }

        public UserManagementDataOperationMessage(UserManagementObjectAction operation, List<IWorkstationObject> sourceList)
        {
            OperationType = operation;
            // The caller's list is stored as given, so later changes to it show through
            // SourceList. A null list leaves SourceList null.
            SourceList = sourceList;
        }

        public UserManagementDataOperationMessage(UserManagementObjectAction operation, IWorkstationObject source, UserGroupChangesHelper changes)
        {
            OperationType = operation;
            SourceList = new List<IWorkstationObject>() { source };
            GroupChanges = changes;
        }

        public UserManagementDataOperationMessage(UserManagementObjectAction operation, IWorkstationObject source, UserChangesHelper changes)
        {
            OperationType = operation;
            SourceList = new List<IWorkstationObject>() { source };
            UserChanges = changes;
        }
        #endregion

        #region Properties

        public List<IWorkstationObject> SourceList { get; private set; }
        public UserManagementObjectAction OperationType { get; private set; }
        public UserGroupChangesHelper GroupChanges { get; private set; }
        public UserChangesHelper UserChanges { get; private set; }
        #endregion
    }
}
