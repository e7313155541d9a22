/*
 * Describes a security role with its privileges, the projects it applies to (JSON "projects") and
 * its access control entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class SecurityRoleDTO : EVRELORObjectDTO
    {
        public List<PrivilegeDTO> Privileges { get; set; }

        [JsonProperty("projects")]
        public List<ProjectUserAccessDTO> ProjectUserAccess { get; set; }

        public AccessControlListDTO[] ACL { get; set; }
    }
}
