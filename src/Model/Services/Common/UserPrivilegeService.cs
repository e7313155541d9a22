/*
 * Loads the current user's privileges for an environment and spreads them onto the configuration
 * project and the REST projects. Each privilege can grant access at user level, to listed project
 * ids, or both. UpdateProjectPrivileges first sorts the privileges into one user-level list and a
 * map keyed by project id. It then gives the configuration project the user-level list and gives
 * each REST project the deduplicated union of its own entries and the user-level ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Domain.Configuration;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using System;
using Workstation.Model.Services.Infrastructures;
using Workstation.Utils.Extensions;
namespace Workstation.Model.Services.Common
{
    public class UserPrivilegeService : IUserPrivilegeService
    {
        private IAPIUserGroupsServiceLookups _privilegeLookupService;

        public UserPrivilegeService(IAPIUserGroupsServiceLookups privilegeLookupService)
        {
            _privilegeLookupService = privilegeLookupService;
        }
        
        public async Task<List<UserPrivilegeDTO>> GetUserPrivileges(EnvironmentDTO env)
        {
            env.EnsureObjectNotNull(nameof(env));
            return await _privilegeLookupService.GetCurrentUserPrivileges(env);
        }

        public void UpdateProjectPrivileges(List<UserPrivilegeDTO> privileges, ConfigurationProject configurationProject, List<IWorkstationObject> projects)
        {
            projects.EnsureObjectNotNull(nameof(projects));
            privileges.EnsureObjectNotNull(nameof(privileges));
            configurationProject.EnsureObjectNotNull(nameof(configurationProject));
            List<UserPrivilegeTypes> userLevelPrivileges = new List<UserPrivilegeTypes>();
            Dictionary<string, List<UserPrivilegeTypes>> projectLevelPrivileges = new Dictionary<string, List<UserPrivilegeTypes>>();
            // Example: A is user-level and grants p1, and B grants p1 and p2; this yields
            // user-level [A] and the map p1:[A,B], p2:[B]. A privilege listed twice is added
            // twice, and only the REST project lists are deduplicated.
            privileges.ForEach(privilege =>
            {
                if (privilege.HasUserLevelAccess)
                {
                    userLevelPrivileges.Add(privilege.Id);
                }

                privilege.AccessGrantedProjectIds.ForEach(projectId =>
                {
                    var privilegeforProject = GetCurrentPrivileges(projectId, projectLevelPrivileges);
                    privilegeforProject.Add(privilege.Id);
                    // The list is stored back because GetCurrentPrivileges hands out a new,
                    // unstored list for ids not yet in the map.
                    projectLevelPrivileges[projectId] = privilegeforProject;
                });
            });

            configurationProject.Privileges = userLevelPrivileges;
            // Items other than RestProject are left untouched. In the example, p1 gets [A,B], p2
            // gets [B,A], and a project with no grants gets [A].
            projects.ForEach(project =>
            {
                if(project is Domain.RestServer.RestProject restProject)
                {
                    var combinedPrivileges = GetCurrentPrivileges(project.Id, projectLevelPrivileges);
                    combinedPrivileges.AddRange(userLevelPrivileges);
                    restProject.Privileges = combinedPrivileges.Distinct().ToList();
                }
            });
        }

        /// <summary>
        /// Returns the list held for the id, or a fresh empty list that is not added to the map.
        /// </summary>
        private List<UserPrivilegeTypes> GetCurrentPrivileges(string projectId, Dictionary<string, List<UserPrivilegeTypes>> projectLevelPrivileges)
        {
            List<UserPrivilegeTypes> privilegeforProject = null;
            projectLevelPrivileges.TryGetValue(projectId, out privilegeforProject);
            if (privilegeforProject == null)
            {
                privilegeforProject = new List<UserPrivilegeTypes>();
            }
            return privilegeforProject;
        }
    }
}
