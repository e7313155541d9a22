/*
 * A user or group paired with its per-project role access, read from "access".
 */
using Newtonsoft.Json;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class UserOrGroupAccessDTO : EVRELORObjectDTO
    {
        [JsonProperty("access")]
        public ProjectRoleListDTO ProjectRoleList { get; set; }
    }
}
