
namespace Workstation.Model.DTO.UserManagement
{
    // DE33221: Group and SecurityRole details in PrivilegeSourceDTO
    // are not yet populated on server side
    public class PrivilegeSourceDTO 
    {
        /// <summary>
        /// Shows where a user or group gets a privilege: directly, or through a group, role or
        /// project.
        /// </summary>
        public bool Direct { get; set; } // if direct this privilege is not a member of any of following members

        public EVRELORObjectDTO Group { get; set; } // If Direct = false, this is not null (Group and Security Role name and ID)

        public EVRELORObjectDTO SecurityRole { get; set; } // If Direct = false, this is not null

        public EVRELORObjectDTO Project { get; set; } // For privilege is considered Project level privilege, this is not null

    }
}
