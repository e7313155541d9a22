/*
 * Extends a project with its security roles and an optional environment; the copying constructor
 * takes name, description and id from another project.
 */
using Workstation.Utils;
using System.Collections.Generic;

namespace Workstation.Model.DTO.UserManagement
{
    public class ProjectRoleAccessDTO : ProjectDTO
    {
        public ProjectRoleAccessDTO() { }

        public ProjectRoleAccessDTO(ProjectDTO project, EnvironmentDTO environmentDTO = null) {
            Name = project.Name;
            Description = project.Description;
            Id = project.Id;
            EnvironmentDTO = environmentDTO;
        }

        public List<SecurityRoleAccessDTO> SecurityRoles { get; set; }

        /// <summary>
        /// Get-only, so only the copying constructor sets it; otherwise null.
        /// </summary>
        public EnvironmentDTO EnvironmentDTO { get; }
    }
}
