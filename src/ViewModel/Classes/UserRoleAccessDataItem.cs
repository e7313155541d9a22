/*
 * Pairs a user or group with its security role access entries. Name and WorkstationObjectType read
 * through UserOrGroup, so it must be set before they are used.
 */
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;

namespace Workstation.ViewModel.Classes
{
    public class UserRoleAccessDataItem
    {
        public IWorkstationObject UserOrGroup { get; set; }

        public List<SecurityRoleAccessDTO> SecurityRoleAccessList { get; set; }

        public string Name => UserOrGroup.Name;

        public ClientObjectType WorkstationObjectType => UserOrGroup.WorkstationObjectType;
    }
}
