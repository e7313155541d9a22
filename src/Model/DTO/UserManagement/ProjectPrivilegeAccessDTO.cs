/*
 * Pairs a project id with whether a privilege is allowed there, read from "isAllowed".
 */
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class ProjectPrivilegeAccessDTO
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("isAllowed")]
        public bool HasProjectAccess { get; set; }
    }
}
