/*
 * Describes a user's privilege and whether it is allowed at user level. On deserialization, the
 * per-project access list in the JSON is reduced to the ids of the projects where the privilege is
 * allowed. Only that reduced list of ids is exposed.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;
using System.Collections.Generic;
using System.Linq;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class UserPrivilegeDTO
    {
        [JsonProperty("id")]
        public UserPrivilegeTypes Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("isUserLevelAllowed")]
        public bool HasUserLevelAccess { get; set; }

        [JsonProperty("projects")]
        private List<ProjectPrivilegeAccessDTO> _projects
        {
            // E.g. [{"id":"a","isAllowed":true},{"id":"b","isAllowed":false}] gives ["a"]; a null
            // list leaves AccessGrantedProjectIds null.
            set => AccessGrantedProjectIds = value?
                                                 .Where(p => p.HasProjectAccess)
                                                 .Select(s => s.Id)
                                                 .ToList();
        }

        [JsonIgnore]
        public List<string> AccessGrantedProjectIds { get; private set; }
    }
}
