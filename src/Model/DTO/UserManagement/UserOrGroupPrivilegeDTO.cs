/*
 * Pairs a privilege with the sources through which a user or group holds it.
 */
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class UserOrGroupPrivilegeDTO
    {
        public PrivilegeDTO Privilege { get; set; }

        public List<PrivilegeSourceDTO> Sources { get; set; }

    }
}
