/*
 * Wraps the JSON "Projects" array of per-project security role access entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.UserManagement
{
    public class ProjectRoleListDTO
    {
        [JsonProperty("Projects")]
        public List<ProjectRoleAccessDTO> ProjectRoleAccess { get; set; }
    }
}
