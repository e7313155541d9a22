/*
 * Serves user management by calling the REST user-group and data lookups for one RestEnvironment
 * and turning the returned DTOs into workstation objects bound to that environment. Most public
 * methods first run ValidateInput on their arguments, which throws ArgumentException for null
 * before any request is made. The lookups list users, groups and security roles, check whether a
 * login, group or role name is still free, and read a user's or group's project access. That
 * access is trimmed to projects loaded under the environment and handed back through a callback.
 * DeleteObject picks the user, group or role delete by the object's runtime type.
 */
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Workstation.ViewModel.Services.Operations
{
    public class UserManagementService : IUserManagementService
    {
        private readonly IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        private readonly IAPIDataServiceLookups _apiDataServiceLookups;
        private readonly IEnvironmentService _environmentService;

        public UserManagementService(IAPIUserGroupsServiceLookups apiUserGroupsServiceLookups, IEnvironmentService environmentService, IAPIDataServiceLookups aPIDataServiceLookups)
        {
            _apiUserGroupsServiceLookups = apiUserGroupsServiceLookups;
            _environmentService = environmentService;
            _apiDataServiceLookups = aPIDataServiceLookups;
        }

        public async Task<List<RestSecurityRole>> GetSecurityRoles(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken))
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetSecurityRoles(restEnvironment.EnvironmentDTO, cancellationToken);

            // A null API response yields null, not an empty list, so callers must handle both;
            // GetUserGroupsTopLevel behaves the same way.
            return apiResponse?.Select(dto => new RestSecurityRole(restEnvironment, dto)).ToList();
        }

        public async Task<List<RestUserGroup>> GetUserGroupsTopLevel(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken))
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetUserGroupsTopLevel(restEnvironment.EnvironmentDTO, cancellationToken);

            return apiResponse?.Select(dto => new RestUserGroup(restEnvironment, dto)).ToList();
        }

        public async Task<List<RestUser>> GetAllUsers(RestEnvironment restEnvironment, CancellationToken cancellationToken = default(CancellationToken))
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetUserGroupMembers(restEnvironment.EnvironmentDTO, UserManagementConstants.EVERYONE_GROUP_ID, false, cancellationToken);

            // Each member is cast to UserDTO, so the everyone group must hold only users here; any
            // other DTO type throws InvalidCastException.
            return apiResponse?.Select(dto => new RestUser(restEnvironment, (UserDTO)dto)).ToList();
        }

        /// <summary>
        /// Chooses the wrapper by the DTO's Subtype: Group gives a RestUserGroup, anything else a
        /// RestUser. The as casts pass a null DTO into the wrapper when Subtype and the runtime DTO
        /// type disagree.
        /// </summary>
        private IWorkstationObject CreateRestUserOrGroup(RestEnvironment restEnvironment, IUserOrUserGroupDTO dto)
        {
            IWorkstationObject ret;
            if (dto.Subtype == ObjectSubtype.Group)
                ret = new RestUserGroup(restEnvironment, dto as UserGroupDTO);
            else
                ret = new RestUser(restEnvironment, dto as UserDTO);

            return ret;
        }

        public async Task<bool> IsLoginIDAvailable(RestEnvironment restEnvironment, string loginID)
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetUsers(restEnvironment.EnvironmentDTO, null, loginID, 0, -1);

            // Each abbreviation is lowered before comparing, but loginID is compared as given, so
            // a match needs a lower-case loginID. For example, abbreviation "Admin" becomes
            // "admin" and matches "admin" but not "Admin", which would then be reported as
            // available.
            UserDTO dtoResult = apiResponse.FirstOrDefault(dto => dto.Abbreviation.ToLower().Equals(loginID));
            if (dtoResult != null)
                return false;

            return true;
        }

        public async Task<bool> IsUserGroupNameAvailable(RestEnvironment restEnvironment, string groupName)
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetUserGroups(restEnvironment.EnvironmentDTO, groupName, 0, -1);

            // Same comparison as for login ids: the group name has to be passed in lower case to
            // match.
            UserGroupDTO dtoResult = apiResponse.FirstOrDefault(dto => dto.Abbreviation.ToLower().Equals(groupName));
            if (dtoResult != null)
                return false;

            return true;
        }

        public async Task<bool> IsSecurityRoleNameAvailable(RestEnvironment restEnvironment, string securityRoleName, CancellationToken cancellationToken = default(CancellationToken))
        {
            ValidateInput(restEnvironment, "restEnvironment");

            var apiResponse = await _apiUserGroupsServiceLookups.GetSecurityRoles(restEnvironment.EnvironmentDTO, cancellationToken);

            // A missing role list counts as the name being taken, so no name is reported free when
            // roles could not be read. Otherwise the name is free only when no role matches it
            // ignoring case; for example, "Viewer" against an existing "viewer" gives false.
            if (apiResponse is null)
                return false;

            return !apiResponse.Any(s => s.Name.Equals(securityRoleName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the unfiltered project role list, unlike GetUserProjectAccess, which keeps only
        /// loaded projects.
        /// </summary>
        public async Task<ProjectRoleListDTO> GetUserSecurityRoles(RestEnvironment restEnvironment, string userId)
        {
            ValidateInput(restEnvironment, "restEnvironment");

            return await _apiUserGroupsServiceLookups.GetUserSecurityRoles(restEnvironment.EnvironmentDTO, userId);
        }

        public async Task<List<IWorkstationEnvironment>> GetConnectedEnvironments()
        {
            // The environment service is asked with ConnectionStatus.Disconnected, and the result
            // is then narrowed to REST environments whose Status is Connected.
            IReadOnlyDictionary<string, IWorkstationEnvironment> allEnvironments = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);

            return allEnvironments.Values.Where(e => e is RestEnvironment && e.Status == ConnectionStatus.Connected).ToList();
        }

        public async Task<List<ProjectDTO>> GetProjects(RestEnvironment restEnvironment)
        {
            ValidateInput(restEnvironment, "restEnvironment");

            return await _apiDataServiceLookups.GetProjects(restEnvironment.EnvironmentDTO);
        }

        public async Task<List<IWorkstationObject>> GetUserGroupMembers(RestEnvironment restEnvironment, RestUserGroup restUserGroup)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restUserGroup, "restUserGroup");

            var apiResponse = await _apiUserGroupsServiceLookups.GetUserGroupMembers(restEnvironment.EnvironmentDTO, restUserGroup.Id, false);

            // A null response becomes an empty list, unlike GetSecurityRoles, and each member
            // becomes a user or a group through CreateRestUserOrGroup. This request passes no
            // cancellation token.
            IEnumerable<IWorkstationObject> restUserOrGroups = apiResponse?.Select(dto => CreateRestUserOrGroup(restEnvironment, dto));
            return new List<IWorkstationObject>(restUserOrGroups ?? Enumerable.Empty<IWorkstationObject>());
        }

        /// <summary>
        /// The filtered access list is handed to callback instead of being returned; if the request
        /// throws, the callback is not called.
        /// </summary>
        public async Task GetUserProjectAccess(RestEnvironment restEnvironment, RestUser restUser, Action<List<ProjectRoleAccessDTO>> callback)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restUser, "restUser");

            var projectAccess = await _apiUserGroupsServiceLookups.GetUserSecurityRoles(restEnvironment.EnvironmentDTO, restUser.Id);

            callback(FilterUnloadedProjects(restEnvironment, projectAccess));
        }

        public async Task GetUserGroupProjectAccess(RestEnvironment restEnvironment, RestUserGroup restUserGroup, Action<List<ProjectRoleAccessDTO>> callback)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restUserGroup, "restUserGroup");

            var projectAccess = await _apiUserGroupsServiceLookups.GetUserGroupSecurityRoles(restEnvironment.EnvironmentDTO, restUserGroup.Id);

            callback(FilterUnloadedProjects(restEnvironment, projectAccess));
        }

        public async Task<RestStatusResponse> DeleteUser(RestEnvironment restEnvironment, RestUser restUser)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restUser, "restUser");
            // ValidateType throws unless the object's Subtype is User or Group; the user and group
            // deletes both go through DeleteUserOrGroup with the wrapped DTO.
            ValidateType(restUser, "restUser");

            return await _apiUserGroupsServiceLookups.DeleteUserOrGroup(restEnvironment.EnvironmentDTO, restUser.UserDTO);
        }

        public async Task<RestStatusResponse> DeleteUserGroup(RestEnvironment restEnvironment, RestUserGroup restGroup)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restGroup, "restGroup");
            ValidateType(restGroup, "restGroup");

            return await _apiUserGroupsServiceLookups.DeleteUserOrGroup(restEnvironment.EnvironmentDTO, restGroup.GroupDTO);
        }

        public async Task<RestStatusResponse> DeleteSecurityRole(RestEnvironment restEnvironment, RestSecurityRole restSecurityRole)
        {
            ValidateInput(restEnvironment, "restEnvironment");
            ValidateInput(restSecurityRole, "restSecurityRole");

            // Security roles are deleted by Id, without a subtype check.
            return await _apiUserGroupsServiceLookups.DeleteSecurityRole(restEnvironment.EnvironmentDTO, restSecurityRole.Id);
        }

        public async Task<RestStatusResponse> DeleteObject(RestEnvironment restEnvironment, IWorkstationObject objectToDelete)
        {
            // Dispatches on runtime type in the order user, group, role; null or any other type
            // matches none of the is checks and ends in ArgumentException.
            if (objectToDelete is RestUser)
                return await DeleteUser(restEnvironment, objectToDelete as RestUser);
            if (objectToDelete is RestUserGroup)
                return await DeleteUserGroup(restEnvironment, objectToDelete as RestUserGroup);
            if (objectToDelete is RestSecurityRole)
                return await DeleteSecurityRole(restEnvironment, objectToDelete as RestSecurityRole);
            throw new ArgumentException(nameof(objectToDelete));
        }

        private List<ProjectRoleAccessDTO> FilterUnloadedProjects(RestEnvironment restEnvironment, ProjectRoleListDTO projectAccess)
        {
            // Keeps only access entries for projects loaded as children of the environment; for
            // example, children ids {A, B} and access {A, C} give [A]. The id list is searched
            // linearly for each entry.
            var currentProjectIds = restEnvironment.Children.Select(c => c.Id).ToList();
            return projectAccess.ProjectRoleAccess.Where(p => currentProjectIds.Contains(p.Id)).ToList();
        }

        private void ValidateInput(object obj, string name)
        {
            // Throws ArgumentException rather than ArgumentNullException, with the given name as
            // the parameter name.
            if (obj == null)
            {
                throw new ArgumentException("input cannot be null", name);
            }
        }

        private void ValidateType(IWorkstationObject wsobject, string name)
        {
            if (wsobject.Subtype != ObjectSubtype.User && wsobject.Subtype != ObjectSubtype.Group)
            {
                throw new ArgumentException("input object type should be user or group", name);
            }
        }
    }
}
