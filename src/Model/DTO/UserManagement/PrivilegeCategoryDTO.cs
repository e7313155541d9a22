using System.Collections.Generic;

namespace Workstation.Model.DTO.UserManagement
{
    /// <summary>
    /// A privilege category: type code, name and its privileges.
    /// </summary>
    public class PrivilegeCategoryDTO 
    {
        public int Type { get; set; }

        public string Name { get; set; }

        // DE33221: PrivilegeDTOs available in this collection are not populated 
        // with "Privilege Sources" details (current server side implementation)
        // This collection should not be used in current implementation
        public List<PrivilegeDTO> Privileges { get; set; }
    }
}
