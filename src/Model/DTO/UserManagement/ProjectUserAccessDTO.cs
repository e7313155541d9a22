using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.UserManagement
{
    /// <summary>
    /// Project entry in a security role's access list.
    /// </summary>
    public class ProjectUserAccessDTO : ProjectDTO
    {
        /// <summary>
        /// This collection is not populated on Server Side
        /// </summary>
        public List<IUserOrUserGroupDTO> Members { get; set; }
    }
}
