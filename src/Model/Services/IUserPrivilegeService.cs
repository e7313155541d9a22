/*
 * Contract that loads a user's privileges for an environment and applies a privilege list to a
 * configuration project and a list of workstation projects.
 */
namespace Workstation.Model.Services
{
    using Workstation.Model.Domain;
    using Workstation.Model.Domain.Configuration;
    using Workstation.Model.DTO;
    using Workstation.Model.DTO.UserManagement;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IUserPrivilegeService
    {
        void UpdateProjectPrivileges(List<UserPrivilegeDTO> privileges, ConfigurationProject configurationProject, List<IWorkstationObject> projects);

        Task<List<UserPrivilegeDTO>> GetUserPrivileges(EnvironmentDTO env);
    }
}
