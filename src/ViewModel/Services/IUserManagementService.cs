/*
 * Declares asynchronous user-management calls against a RestEnvironment. They list security roles,
 * top-level groups, users, projects and group members, and check whether a login ID, group name or
 * role name is free. Others read a user's roles and project access, and delete users, groups,
 * roles or any IWorkstationObject, each deletion returning a RestStatusResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Services.Rest;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Threading;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.Services
{
    public interface IUserManagementService
    {
        Task<List<RestSecurityRole>> GetSecurityRoles(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<RestUserGroup>> GetUserGroupsTopLevel(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<RestUser>> GetAllUsers(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> IsLoginIDAvailable(RestEnvironment restEnvironment, string loginID);

        Task<bool> IsUserGroupNameAvailable(RestEnvironment restEnvironment, string groupName);

        Task<bool> IsSecurityRoleNameAvailable(RestEnvironment restEnvironment, string securityRoleName, CancellationToken cancellationToken = default(CancellationToken));

        Task<ProjectRoleListDTO> GetUserSecurityRoles(RestEnvironment env, string userId);

        /// <summary>
        /// This is the only member with no environment argument, so the list it returns is not
        /// scoped by a caller-supplied environment.
        /// </summary>
        Task<List<IWorkstationEnvironment>> GetConnectedEnvironments();

        Task<List<ProjectDTO>> GetProjects(RestEnvironment env);

        Task<List<IWorkstationObject>> GetUserGroupMembers(RestEnvironment restEnvironment, RestUserGroup restUserGroup);

        /// <summary>
        /// Returns a plain Task and hands the access list to callback instead of returning it, so
        /// awaiting the Task alone yields no data.
        /// </summary>
        Task GetUserProjectAccess(RestEnvironment restEnvironment, RestUser restUser, Action<List<ProjectRoleAccessDTO>> callback);

        Task GetUserGroupProjectAccess(RestEnvironment restEnvironment, RestUserGroup restUserGroup, Action<List<ProjectRoleAccessDTO>> callback);

        Task<RestStatusResponse> DeleteUser(RestEnvironment restEnvironment, RestUser restUser);

        Task<RestStatusResponse> DeleteUserGroup(RestEnvironment restEnvironment, RestUserGroup restGroup);

        Task<RestStatusResponse> DeleteSecurityRole(RestEnvironment restEnvironment, RestSecurityRole restSecurityRole);

        Task<RestStatusResponse> DeleteObject(RestEnvironment restEnvironment, IWorkstationObject objectToDelete);
    }
}
