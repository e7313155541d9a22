/*
 * Declares the asynchronous user-management contract. It covers searching users and groups by
 * name, user and group CRUD, memberships, delivery addresses, security roles and privileges. Users
 * and groups share IUserOrUserGroupDTO, so a single delete and the group-member list can hold
 * either kind. Updates take changes-helper or changes-DTO objects instead of whole records. Most
 * members accept an optional CancellationToken. CreateSecurityRole and DeleteSecurityRole do not.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils.UserManagement;

namespace Workstation.Model.Services
{
    public interface IAPIUserGroupsServiceLookups
    {
	    /// <summary>
	    /// name defaults to null and pattern to ContainsAnyWord, and the two other search methods
	    /// use the same defaults. All three return EVRELORObjectDTO lists, not UserDTO or
	    /// UserGroupDTO.
	    /// </summary>
	    Task<List<EVRELORObjectDTO>> SearchUsersAndUserGroupsByName(EnvironmentDTO envDTO, 
        string name = null, 
        SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = default(CancellationToken));
	    Task<List<EVRELORObjectDTO>> SearchUsersByName(EnvironmentDTO envDTO, 
	        string name = null, 
	        SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = default(CancellationToken));

	    Task<List<EVRELORObjectDTO>> SearchUserGroupsByName(EnvironmentDTO envDTO, 
	        string name = null, 
	        SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = default(CancellationToken));


		#region Users
		/// <summary>
		/// The paging defaults are offset 0 and limit -1. The two name filters are optional
		/// prefixes that default to null.
		/// </summary>
		Task<List<UserDTO>> GetUsers(EnvironmentDTO envDTO, 
            string nameStartsWith = null, 
            string abbreviationStartsWith = null, 
            int offset = 0, 
            int limit = -1, CancellationToken cancelToken = default(CancellationToken));
	    Task<UserDTO> GetUser(EnvironmentDTO envDTO, 
	        string id, CancellationToken cancelToken = default(CancellationToken));
	    Task<UserDTO> CreateUser(EnvironmentDTO envDTO, UserDTO user, CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// Takes a UserChangesHelper listing the changes rather than a full UserDTO, and returns
	    /// the resulting UserDTO.
	    /// </summary>
	    Task<UserDTO> UpdateUser(EnvironmentDTO envDTO, string userId, UserChangesHelper changes, CancellationToken cancelToken = default(CancellationToken));
		#endregion

		#region Groups
		Task<UserGroupDTO> CreateUserGroup(EnvironmentDTO envDTO, UserGroupDTO @group, CancellationToken cancelToken = default(CancellationToken));
	    Task<UserGroupDTO> UpdateUserGroup(EnvironmentDTO envDTO, string groupId, UserGroupChangesHelper changes, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Accepts either a user or a group through the shared interface, so one method serves both
        /// deletes.
        /// </summary>
        Task<RestStatusResponse> DeleteUserOrGroup(EnvironmentDTO envDTO, IUserOrUserGroupDTO userOrGroup, CancellationToken cancelToken = default(CancellationToken));
		#endregion

		#region Privileges & Roles
		/// <summary>
		/// projectId defaults to null, leaving the roles unfiltered by a project argument.
		/// </summary>
		Task<ProjectRoleListDTO> GetUserSecurityRoles(EnvironmentDTO envDTO,
            string userId,
            string projectId = null,
            CancellationToken cancelToken = default(CancellationToken));

	    Task<List<UserGroupDTO>> GetUserMemberships(EnvironmentDTO envDTO,
	        string userId,
	        CancellationToken cancelToken = default(CancellationToken));
		#endregion

		#region Addresses
		Task<List<DeliveryAddressDTO>> GetUserAddresses(EnvironmentDTO envDTO, 
            string userId, CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// Returns a list of addresses rather than the one just created. device defaults to
	    /// GENERIC_EMAIL and deliveryMode to EMAIL.
	    /// </summary>
	    Task<List<DeliveryAddressDTO>> CreateUserAddress(EnvironmentDTO envDTO, 
	        string userId, 
	        string name, 
	        string address, 
	        bool isDefault,
            EmailDeviceType device = EmailDeviceType.GENERIC_EMAIL,
            AddressDeliveryMode deliveryMode = AddressDeliveryMode.EMAIL, 
            CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// Identifies the address by userId together with addressId, and takes the same defaults as
	    /// creation.
	    /// </summary>
	    Task<List<DeliveryAddressDTO>> UpdateUserAddress(EnvironmentDTO envDTO, 
	        string userId, 
	        string addressId,
            string name, 
	        string address, 
	        bool isDefault, 
            EmailDeviceType device = EmailDeviceType.GENERIC_EMAIL,
            AddressDeliveryMode deliveryMode = AddressDeliveryMode.EMAIL, 
            CancellationToken cancelToken = default(CancellationToken));
	    Task<RestStatusResponse> DeleteUserAddress(EnvironmentDTO envDTO, 
	        string userId, 
	        string addressId, CancellationToken cancelToken = default(CancellationToken));
		#endregion

		Task<List<UserPrivilegeDTO>> GetCurrentUserPrivileges(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Takes the same offset 0 and limit -1 defaults as GetUsers, with only a name prefix
        /// filter.
        /// </summary>
        Task<List<UserGroupDTO>> GetUserGroups(EnvironmentDTO envDTO, 
            string nameStartsWith = null,
            int offset = 0,
            int limit = -1, CancellationToken cancelToken = default(CancellationToken));
        Task<UserGroupDTO> GetUserGroup(EnvironmentDTO envDTO, 
            string groupId, CancellationToken cancelToken = default(CancellationToken));
	    Task<ProjectRoleListDTO> GetUserGroupSecurityRoles(EnvironmentDTO envDTO,
	        string groupId,
            string projectId = null,
            CancellationToken cancelToken = default(CancellationToken));
	    Task<List<UserGroupDTO>> GetUserGroupsTopLevel(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// includeAccess defaults to false here but to true in GetSecurityRoleMembersByProject.
	    /// Mixed users and groups come back as IUserOrUserGroupDTO.
	    /// </summary>
	    Task<List<IUserOrUserGroupDTO>> GetUserGroupMembers(EnvironmentDTO envDTO, 
            string groupId, bool includeAccess = false, CancellationToken cancelToken = default(CancellationToken));
	    Task<List<UserGroupDTO>> GetUserGroupMemberships(EnvironmentDTO envDTO,
	        string groupId, CancellationToken cancelToken = default(CancellationToken));
		

		#region Security Roles
		Task<List<EVRELORObjectDTO>> GetSecurityRoles(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// Returns a string rather than a SecurityRoleDTO, and takes no CancellationToken.
	    /// privilegeTypes and description are optional and default to null.
	    /// </summary>
	    Task<string> CreateSecurityRole(EnvironmentDTO envDTO, string name, List<UserPrivilegeTypes> privilegeTypes = null, string description = null);
	    /// <summary>
	    /// The token parameter here is named cancellationToken, not cancelToken, so callers using
	    /// named arguments must use that name.
	    /// </summary>
	    Task<SecurityRoleDTO> GetSecurityRole(EnvironmentDTO envDTO, string id, CancellationToken cancellationToken = default(CancellationToken));
	    /// <summary>
	    /// Takes no CancellationToken, unlike most members.
	    /// </summary>
	    Task<RestStatusResponse> DeleteSecurityRole(EnvironmentDTO envDTO, string id);
	    Task<List<UserOrGroupAccessDTO>> GetSecurityRoleMembersByProject(EnvironmentDTO envDTO, string projectId, string securityRoleId, bool includeAccess = true, CancellationToken cancelToken = default(CancellationToken));
	    /// <summary>
	    /// Role relationships and role info are changed through two separate change DTOs and
	    /// methods.
	    /// </summary>
	    Task<SecurityRoleDTO> UpdateSecurityRoleRelationship(EnvironmentDTO envDTO, string securityRoleId, SecurityRoleRelationshipChangesDTO changes, CancellationToken cancelToken = default(CancellationToken));
		Task<SecurityRoleDTO> UpdateSecurityRoleInfo(EnvironmentDTO envDTO, string securityRoleId, SecurityRoleInfoChangesDTO changes, CancellationToken cancelToken = default(CancellationToken));
		#endregion

		#region Privileges
		Task<List<PrivilegeDTO>> GetPrivileges(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
	    Task<List<PrivilegeCategoryDTO>> GetPrivilegeCategories(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
		
		/// <summary>
		/// projectLevelPrivilege is a nullable bool defaulting to true, so callers can also pass
		/// null as a third value. The group variant below has the same shape.
		/// </summary>
		Task<List<UserOrGroupPrivilegeDTO>> GetUserPrivileges(EnvironmentDTO envDTO, string userId, bool? projectLevelPrivilege = true,
		    CancellationToken cancelToken = default(CancellationToken));
	    Task<List<UserOrGroupPrivilegeDTO>> GetUserGroupPrivileges(EnvironmentDTO envDTO, string groupId, bool? projectLevelPrivilege = true,
	        CancellationToken cancelToken = default(CancellationToken));
		#endregion
	}
}
