/*
 * Refers to a project by name, id and index, and carries its list of project settings.
 */
using System.Collections.Generic;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO
{
    public class ProjectReferenceDTO
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public int ProjectIndex { get; set; }

        public List<ProjectSettingDTO> ProjectSettings { get; set; }
    }
}
