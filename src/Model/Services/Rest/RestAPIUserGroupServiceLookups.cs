/*
 * Wraps an injected REST service to look up, create, update and delete users, user groups, their
 * delivery addresses, security roles and privileges in a given environment. Each public method
 * first checks its arguments with the helper methods at the bottom, which throw ArgumentException
 * with localized messages before any request is sent. It then takes an endpoint from
 * AdminRestServicesURI and passes it, with query parameters and trailing resource ids, to the
 * matching GetAsync, PostAsync, PutAsync, PatchAsync or DeleteAsync call. Responses either
 * deserialize straight into DTOs or come back as a JToken from which a named property is pulled.
 * The only state is the injected services and the JSON settings, all assigned at construction.
 */
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Services.Converters;
using Workstation.Model.Utils;
using Workstation.Model.Utils.UserManagement;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// API User And UserGroups Service using REST API calls
    /// </summary>
    public class RestAPIUserGroupServiceLookups : IAPIUserGroupsServiceLookups
    {
        /// <summary>
        /// Carries out every HTTP call; the ids passed after the query or body arguments pick out
        /// the resource the endpoint acts on.
        /// </summary>
        private IRestService _restService;
        /// <summary>
        /// Supplies the localized messages used in the ArgumentExceptions thrown by the validation
        /// helpers.
        /// </summary>
        private ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// Property names read out of JToken responses; ID_PROPERTY also serves as the parameter
        /// name in validation errors for security role ids.
        /// </summary>
        private const string ADDRESSES_PROPERTY = "addresses";
        private const string ID_PROPERTY = "id";
        private const string PRIVILEGES_PROPERTY = "privileges";

        /// <summary>
        /// Used only when serializing whole DTOs in CreateUser and CreateUserGroup. Nulls and
        /// default values are left out, so a bool property set to false or an int set to 0 does not
        /// appear in the request body at all. Property names are camel-cased, dates use ISO format,
        /// and DTOtoIDArrayConverter is registered for the properties it handles.
        /// </summary>
        private JsonSerializerSettings _jsonSettings = new JsonSerializerSettings()
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
            Converters = new List<JsonConverter>
                {
                    new DTOtoIDArrayConverter()
                }
        };
        #region Construction
        /// <summary>
        /// Stores the services as given; no null checks are made here, so a missing service only
        /// shows up when a method first uses it.
        /// </summary>
        public RestAPIUserGroupServiceLookups(IRestService restService, ILocalizedConstantsService localizedConstantsService)
        {
            _restService = restService;
            _localizedConstantsService = localizedConstantsService;
        }
        #endregion

        #region SearchLookups

        /// <summary>
        /// The three search methods share SearchResultsByType and differ only in the numeric type
        /// value they send.
        /// </summary>
        public async Task<List<EVRELORObjectDTO>> SearchUsersAndUserGroupsByName(EnvironmentDTO envDTO, string name, SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = new CancellationToken())
        {
            return await SearchResultsByType(envDTO, name, 34, pattern, cancelToken);
        }

        public async Task<List<EVRELORObjectDTO>> SearchUsersByName(EnvironmentDTO envDTO, string name, SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = new CancellationToken())
        {
            return await SearchResultsByType(envDTO, name, 8704, pattern, cancelToken);
        }

        public async Task<List<EVRELORObjectDTO>> SearchUserGroupsByName(EnvironmentDTO envDTO, string name, SearchPattern pattern = SearchPattern.ContainsAnyWord, CancellationToken cancelToken = new CancellationToken())
        {
            return await SearchResultsByType(envDTO, name, 8705, pattern, cancelToken);
        }

        /// <summary>
        /// Builds one fixed query: the type value, getAncestors=false, offset=0, limit=-1 and the
        /// pattern as its integer enum value. Unlike GetPaginationParams, which leaves out a limit
        /// of -1, this sends -1 explicitly. The name filter is added only when it has
        /// non-whitespace text; otherwise the search runs with no name restriction.
        /// </summary>
        private async Task<List<EVRELORObjectDTO>> SearchResultsByType(EnvironmentDTO envDTO, string name, int objectTypeValue, SearchPattern pattern, CancellationToken cancelToken)
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            NameValueCollection queryParams = new NameValueCollection()
            {
                { "type", objectTypeValue.ToString() },
                { "getAncestors", "false" },
                { "offset", "0" },
                { "limit", "-1" },
                { "pattern", ((int) pattern).ToString() }
            };

            if (!string.IsNullOrWhiteSpace(name))
            {
                // Set replaces any existing "name" entry rather than appending a second value.
                queryParams.Set("name", name);
            }
            string endpoint = AdminRestServicesURI.GetSearchResults;
            PaginationResult<EVRELORObjectDTO> res = await _restService.GetAsync<PaginationResult<EVRELORObjectDTO>>(envDTO, endpoint, queryParams, cancelToken);
            // Only the page contents are returned; any other data in the PaginationResult is
            // dropped.
            return res.Result.ToList();
        }

        /// <summary>
        /// Optional prefix filters are added only when they contain text. With the defaults offset
        /// 0 and limit -1, no paging parameters are sent. With offset 20 and limit 10, the query
        /// gains offset=20 and limit=10.
        /// </summary>
        public async Task<List<UserDTO>> GetUsers(EnvironmentDTO envDTO, string nameStartsWith = null, string abbreviationStartsWith = null, int offset = 0, int limit = -1, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetUsers;
            NameValueCollection queryParams = new NameValueCollection();
            if (!string.IsNullOrWhiteSpace(nameStartsWith))
            {
                queryParams.Add("nameBegins", nameStartsWith);
            }
            if (!string.IsNullOrWhiteSpace(abbreviationStartsWith))
            {
                queryParams.Add("abbreviationBegins", abbreviationStartsWith);
            }
            // NameValueCollection.Add with a collection appends every key and value from
            // GetPaginationParams to the filters already present.
            queryParams.Add(GetPaginationParams(offset, limit));
            return await _restService.GetAsync<List<UserDTO>>(envDTO, endpoint, queryParams, cancelToken);
        }

        /// <summary>
        /// No query parameters; the user id is passed only as the resource id for the endpoint.
        /// </summary>
        public async Task<UserDTO> GetUser(EnvironmentDTO envDTO, string userId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");

            EnsureValidID(userId, "userId");
            string endpoint = AdminRestServicesURI.GetUser;
            return await _restService.GetAsync<UserDTO>(envDTO, endpoint, null, cancelToken, userId);
        }

        /// <summary>
        /// A null projectId means no project filter. An empty or whitespace projectId is not
        /// treated as "no filter": it fails EnsureValidID and throws.
        /// </summary>
        public async Task<ProjectRoleListDTO> GetUserSecurityRoles(EnvironmentDTO envDTO, string userId, string projectId = null, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            NameValueCollection requestParams = new NameValueCollection();
            EnsureValidID(userId, "userId");

            if (projectId != null)
            {
                EnsureValidID(projectId, "projectId");
                requestParams.Add("projectId", projectId);
            }

            string endpoint = AdminRestServicesURI.GetUserSecurityRoles;
            return await _restService.GetAsync<ProjectRoleListDTO>(envDTO, endpoint, requestParams, cancelToken, userId);
        }

        /// <summary>
        /// Returns the groups the user belongs to, deserialized straight from the response list.
        /// </summary>
        public async Task<List<UserGroupDTO>> GetUserMemberships(EnvironmentDTO envDTO, string userId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");

            string endpoint = AdminRestServicesURI.GetUserMemberships;
            return await _restService.GetAsync<List<UserGroupDTO>>(envDTO, endpoint, null, cancelToken, userId);
        }


        /// <summary>
        /// The endpoint returns an object rather than a bare list, so the response is read as a
        /// JToken and ProcessJTokenResponse extracts the "addresses" property.
        /// </summary>
        public async Task<List<DeliveryAddressDTO>> GetUserAddresses(EnvironmentDTO envDTO, string userId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");

            string endpoint = AdminRestServicesURI.GetUserAddresses;
            JToken jResult = await _restService.GetAsync<JToken>(envDTO, endpoint, null, cancelToken, userId);
            return _restService.ProcessJTokenResponse<List<DeliveryAddressDTO>>(jResult, ADDRESSES_PROPERTY);
        }
        /// <summary>
        /// Name and address must both contain non-whitespace text and fail with
        /// INVALID_VALUE_PROVIDED instead of the id message. The body is built by
        /// DeliveryAddressHelper from the arguments, with generic email device and email delivery
        /// as defaults. The result is the address list read from the response's "addresses"
        /// property.
        /// </summary>
        public async Task<List<DeliveryAddressDTO>> CreateUserAddress(EnvironmentDTO envDTO, string userId, string name, string address, bool isDefault, EmailDeviceType device = EmailDeviceType.GENERIC_EMAIL, AddressDeliveryMode deliveryMode = AddressDeliveryMode.EMAIL, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");
            EnsureValidID(name, "name", _localizedConstantsService.INVALID_VALUE_PROVIDED);
            EnsureValidID(address, "address", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            string endpoint = AdminRestServicesURI.CreateUserAddress;
            JToken jResult = await _restService.PostAsync<JToken>(endpoint, envDTO, DeliveryAddressHelper.GenerateAddressJson(name, device, address, isDefault, deliveryMode), userId);
            return _restService.ProcessJTokenResponse<List<DeliveryAddressDTO>>(jResult, ADDRESSES_PROPERTY);
        }

        /// <summary>
        /// The user id and address id are passed in that order as the resource ids for the PUT. The
        /// reply is unpacked the same way as in CreateUserAddress.
        /// </summary>
        public async Task<List<DeliveryAddressDTO>> UpdateUserAddress(EnvironmentDTO envDTO, string userId, string addressId, string name, string address, bool isDefault, EmailDeviceType device = EmailDeviceType.GENERIC_EMAIL, AddressDeliveryMode deliveryMode = AddressDeliveryMode.EMAIL, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");
            EnsureValidID(addressId, "addressId");
            EnsureValidID(name, "name", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            string endpoint = AdminRestServicesURI.UpdateUserAddress;
            JToken jResult = await _restService.PutAsync<JToken>(endpoint, envDTO, DeliveryAddressHelper.GenerateAddressJson(name, device, address, isDefault, deliveryMode), userId, addressId);
            return _restService.ProcessJTokenResponse<List<DeliveryAddressDTO>>(jResult, ADDRESSES_PROPERTY);
        }

        /// <summary>
        /// Sends an empty query collection rather than null, with the user id and then the address
        /// id as resource ids.
        /// </summary>
        public async Task<RestStatusResponse> DeleteUserAddress(EnvironmentDTO envDTO, string userId, string addressId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");
            EnsureValidID(addressId, "addressId");

            string endpoint = AdminRestServicesURI.DeleteUserAddress;
            return await _restService.DeleteAsync<RestStatusResponse>(endpoint, envDTO, new NameValueCollection(), userId, addressId);
        }

        /// <summary>
        /// No id is sent; the list comes from the "privileges" property of the JToken reply.
        /// </summary>
        public async Task<List<UserPrivilegeDTO>> GetCurrentUserPrivileges(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.UserPrivileges;
            JToken jResult = await _restService.GetAsync<JToken>(envDTO, endpoint, null, cancelToken);
            return _restService.ProcessJTokenResponse<List<UserPrivilegeDTO>>(jResult, PRIVILEGES_PROPERTY);
        }

        /// <summary>
        /// Same filtering and paging rules as GetUsers, but with only a name prefix filter.
        /// </summary>
        public async Task<List<UserGroupDTO>> GetUserGroups(EnvironmentDTO envDTO, string nameStartsWith = null, int offset = 0, int limit = -1, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetUserGroups;
            NameValueCollection queryParams = new NameValueCollection();
            if (!string.IsNullOrWhiteSpace(nameStartsWith))
            {
                queryParams.Add("nameBegins", nameStartsWith);
            }

            queryParams.Add(GetPaginationParams(offset, limit));

            return await _restService.GetAsync<List<UserGroupDTO>>(envDTO, endpoint, queryParams, cancelToken);
        }

        public async Task<UserGroupDTO> GetUserGroup(EnvironmentDTO envDTO, string groupId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(groupId, "groupId");
            string endpoint = AdminRestServicesURI.GetUserGroup;
            return await _restService.GetAsync<UserGroupDTO>(envDTO, endpoint, null, cancelToken, groupId);
        }

        /// <summary>
        /// Mirrors GetUserSecurityRoles: a null projectId omits the filter, and a blank one throws.
        /// </summary>
        public async Task<ProjectRoleListDTO> GetUserGroupSecurityRoles(EnvironmentDTO envDTO, string groupId, string projectId = null, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            NameValueCollection requestParams = new NameValueCollection();
            EnsureValidID(groupId, "groupId");

            if (projectId != null)
            {
                EnsureValidID(projectId, "projectId");
                requestParams.Add("projectId", projectId);
            }

            string endpoint = AdminRestServicesURI.GetUserGroupSecurityRoles;
            return await _restService.GetAsync<ProjectRoleListDTO>(envDTO, endpoint, requestParams, cancelToken, groupId);
        }

        /// <summary>
        /// Takes no filters or ids; the response list is returned as deserialized.
        /// </summary>
        public async Task<List<UserGroupDTO>> GetUserGroupsTopLevel(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetUserGroupsTopLevel;
            return await _restService.GetAsync<List<UserGroupDTO>>(envDTO, endpoint, null, cancelToken);
        }

        /// <summary>
        /// includeAccess is sent as the literal lowercase "true" or "false". Members are
        /// deserialized as EVRELORObjectDTO and cast element by element. LINQ Cast throws
        /// InvalidCastException at ToList if an element does not implement IUserOrUserGroupDTO.
        /// </summary>
        public async Task<List<IUserOrUserGroupDTO>> GetUserGroupMembers(EnvironmentDTO envDTO, string groupId, bool includeAccess = false, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(groupId, "groupId");
            string endpoint = AdminRestServicesURI.GetUserGroupMembers;
            NameValueCollection queryParams = new NameValueCollection();
            queryParams.Add("includeAccess", includeAccess ? "true" : "false");
            List<EVRELORObjectDTO> objs = await _restService.GetAsync<List<EVRELORObjectDTO>>(envDTO, endpoint, queryParams, cancelToken, groupId);

            return objs.Cast<IUserOrUserGroupDTO>().ToList();
        }

        public async Task<List<UserGroupDTO>> GetUserGroupMemberships(EnvironmentDTO envDTO, string groupId, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(groupId, "groupId");
            string endpoint = AdminRestServicesURI.GetUserGroupMemberships;
            return await _restService.GetAsync<List<UserGroupDTO>>(envDTO, endpoint, null, cancelToken, groupId);
        }

        /// <summary>
        /// Returns the roles as generic EVRELORObjectDTO entries rather than SecurityRoleDTO.
        /// </summary>
        public async Task<List<EVRELORObjectDTO>> GetSecurityRoles(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetSecurityRoles;
            return await _restService.GetAsync<List<EVRELORObjectDTO>>(envDTO, endpoint, null, cancelToken);
        }

        /// <summary>
        /// Only a null or empty name is rejected here; a whitespace-only name passes this check. A
        /// null privilege list becomes an empty one, so the body always holds a privileges array.
        /// The anonymous object is serialized with default settings, not _jsonSettings, so a null
        /// description is written as null. For example, name "Reviewers" with one privilege gives
        /// {"name":"Reviewers","description":null,"privileges":[{"id":n}]}, where n is that enum
        /// member's integer value. Returns the new role's id as text from the reply.
        /// </summary>
        public async Task<string> CreateSecurityRole(EnvironmentDTO envDTO, string name, List<UserPrivilegeTypes> privilegeTypes = null, string description = null)
        {

            EnsureObjectNotNull(envDTO, ("envDTO"));
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "name");
            }
            string endpoint = AdminRestServicesURI.CreateSecurityRole;
            if (privilegeTypes == null)
            {
                privilegeTypes = new List<UserPrivilegeTypes>();
            }

            string json = JsonConvert.SerializeObject(new
            {
                name, description,
                privileges = privilegeTypes.Select(p => new { id = (int)p})
            });
            JToken jResult = await _restService.PostAsync<JToken>(endpoint, envDTO, json);
            return jResult.SelectToken(ID_PROPERTY).ToString();
        }

        /// <summary>
        /// Validation errors for a blank id name the parameter "id" through ID_PROPERTY.
        /// </summary>
        public async Task<SecurityRoleDTO> GetSecurityRole(EnvironmentDTO envDTO, string id, CancellationToken cancellationToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(id, ID_PROPERTY);

            string endpoint = AdminRestServicesURI.GetSecurityRole;
            return await _restService.GetAsync<SecurityRoleDTO>(envDTO, endpoint, null, cancellationToken, id);
        }

        /// <summary>
        /// Passes null as the query collection, with the role id as the only resource id.
        /// </summary>
        public async Task<RestStatusResponse> DeleteSecurityRole(EnvironmentDTO envDTO, string id)
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(id, ID_PROPERTY);

            string endpoint = AdminRestServicesURI.DeleteSecurityRole;
            return await _restService.DeleteAsync<RestStatusResponse>(endpoint, envDTO, null, id);
        }

        /// <summary>
        /// bool.ToString() sends "True" or "False" with a capital letter, unlike the lowercase
        /// literals in GetUserGroupMembers. The resource ids go in the order security role id, then
        /// project id, which is the reverse of the parameter order.
        /// </summary>
        public async Task<List<UserOrGroupAccessDTO>> GetSecurityRoleMembersByProject(EnvironmentDTO envDTO, string projectId, string securityRoleId, bool includeAccess = true, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(projectId, "projectId");
            EnsureValidID(securityRoleId, "securityRoleId");
            NameValueCollection reqParams = new NameValueCollection()
            {
                { "access", includeAccess.ToString() }
            };

            string endpoint = AdminRestServicesURI.GetSecurityRoleMembersByProject;
            return await _restService.GetAsync<List<UserOrGroupAccessDTO>>(envDTO, endpoint, reqParams, cancelToken, securityRoleId, projectId);
        }

        /// <summary>
        /// Sends only the JSON built by the changes object as a PATCH. It uses the same endpoint as
        /// UpdateSecurityRoleInfo; the two differ only in which changes type builds the body.
        /// </summary>
        public async Task<SecurityRoleDTO> UpdateSecurityRoleRelationship(EnvironmentDTO envDTO, string securityRoleId, SecurityRoleRelationshipChangesDTO changes, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(securityRoleId, "securityRoleId");
            string endpoint = AdminRestServicesURI.UpdateSecurityRole;
            return await _restService.PatchAsync<SecurityRoleDTO>(endpoint, envDTO, changes.GenerateChangesJson(), securityRoleId);
        }

        /// <summary>
        /// The changes object is checked for null before its JSON is generated, so a missing object
        /// raises ArgumentException rather than failing inside the call.
        /// </summary>
        public async Task<SecurityRoleDTO> UpdateSecurityRoleInfo(EnvironmentDTO envDTO, string securityRoleId, SecurityRoleInfoChangesDTO changes, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(securityRoleId, "securityRoleId");
            EnsureObjectNotNull(changes, "changes");
            string endpoint = AdminRestServicesURI.UpdateSecurityRole;
            return await _restService.PatchAsync<SecurityRoleDTO>(endpoint, envDTO, changes.GenerateChangesJson(), securityRoleId);
        }

        /// <summary>
        /// The whole DTO is serialized with _jsonSettings, so unset and default-valued fields are
        /// left out of the request. The returned UserDTO is the one deserialized from the server's
        /// reply, not the object passed in.
        /// </summary>
        public async Task<UserDTO> CreateUser(EnvironmentDTO envDTO, UserDTO user, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, ("envDTO"));
            string endpoint = AdminRestServicesURI.CreateUser;

            string json = JsonConvert.SerializeObject(user, _jsonSettings);

            return await _restService.PostAsync<UserDTO>(endpoint, envDTO, json);
        }

        /// <summary>
        /// PATCH body holds only what UserChangesHelper produces, so fields it leaves out are not
        /// sent.
        /// </summary>
        public async Task<UserDTO> UpdateUser(EnvironmentDTO envDTO, string userId, UserChangesHelper changes, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userId, "userId");
            EnsureObjectNotNull(changes, "changes");
            string endpoint = AdminRestServicesURI.UpdateUser;
            return await _restService.PatchAsync<UserDTO>(endpoint, envDTO, changes.GenerateChangesJson(), userId);
        }

        /// <summary>
        /// Serialized the same way as CreateUser, and the group returned is the server's version.
        /// </summary>
        public async Task<UserGroupDTO> CreateUserGroup(EnvironmentDTO envDTO, UserGroupDTO group, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, ("envDTO"));
            string endpoint = AdminRestServicesURI.CreateUserGroup;
            string json = JsonConvert.SerializeObject(group, _jsonSettings);
            return await _restService.PostAsync<UserGroupDTO>(endpoint, envDTO, json);
        }

        /// <summary>
        /// Same PATCH pattern as UpdateUser, but for a group id with a UserGroupChangesHelper.
        /// </summary>
        public async Task<UserGroupDTO> UpdateUserGroup(EnvironmentDTO envDTO, string groupId, UserGroupChangesHelper changes, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(groupId, "groupId");
            EnsureObjectNotNull(changes, "changes");
            string endpoint = AdminRestServicesURI.UpdateUserGroup;
            return await _restService.PatchAsync<UserGroupDTO>(endpoint, envDTO, changes.GenerateChangesJson(), groupId);
        }

        /// <summary>
        /// Uses a generic delete endpoint for both users and groups. The object kind goes in the
        /// "type" query parameter as the integer value of its Type, and its Id is the resource id.
        /// </summary>
        public async Task<RestStatusResponse> DeleteUserOrGroup(EnvironmentDTO envDTO, IUserOrUserGroupDTO userOrGroup, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.DeleteObject;
            NameValueCollection queryParams = new NameValueCollection();
            queryParams.Add("type", ((int)userOrGroup.Type).ToString());

            return await _restService.DeleteAsync<RestStatusResponse>(endpoint, envDTO, queryParams, userOrGroup.Id);

        }

        #endregion LookupInformation

        #region Privilege Information
        /// <summary>
        /// The reply deserializes straight into the privilege list.
        /// </summary>
        public async Task<List<PrivilegeDTO>> GetPrivileges(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetPrivileges;
            return await _restService.GetAsync<List<PrivilegeDTO>>(envDTO, endpoint, null, cancelToken);
        }

        /// <summary>
        /// The list is pulled from the "categories" property with SelectToken and ToObject, not
        /// through ProcessJTokenResponse.
        /// </summary>
        public async Task<List<PrivilegeCategoryDTO>> GetPrivilegeCategories(EnvironmentDTO envDTO, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            string endpoint = AdminRestServicesURI.GetPrivilegeCategories;
            var jResult = await _restService.GetAsync<JToken>(envDTO, endpoint, null, cancelToken);
            return jResult.SelectToken("categories").ToObject<List<PrivilegeCategoryDTO>>();
        }

        /// <summary>
        /// Thin wrapper that selects the user endpoint via isUser=true.
        /// </summary>
        public async Task<List<UserOrGroupPrivilegeDTO>> GetUserPrivileges(EnvironmentDTO envDTO, string userId, bool? projectLevelPrivilege = true, CancellationToken cancelToken = new CancellationToken())
        {
            return await GetUserOrGroupPrivileges(envDTO, userId, true, projectLevelPrivilege, cancelToken);
        }

        /// <summary>
        /// Thin wrapper that selects the group endpoint via isUser=false.
        /// </summary>
        public async Task<List<UserOrGroupPrivilegeDTO>> GetUserGroupPrivileges(EnvironmentDTO envDTO, string groupId, bool? projectLevelPrivilege = true, CancellationToken cancelToken = new CancellationToken())
        {
            return await GetUserOrGroupPrivileges(envDTO, groupId, false, projectLevelPrivilege, cancelToken);
        }

        /// <summary>
        /// isUser picks the user or group privileges endpoint. A null projectLevelPrivilege leaves
        /// out the parameter. A value is sent through Nullable ToString, so true becomes "True".
        /// The list is read from the "privileges" property of the reply.
        /// </summary>
        private async Task<List<UserOrGroupPrivilegeDTO>> GetUserOrGroupPrivileges(EnvironmentDTO envDTO, string userOrGroupId, bool isUser, bool? projectLevelPrivilege = true, CancellationToken cancelToken = new CancellationToken())
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidID(userOrGroupId, "userOrGroupId");
            string endpoint = isUser ? AdminRestServicesURI.GetUserPrivileges : AdminRestServicesURI.GetUserGroupPrivileges;
            NameValueCollection queryParams = new NameValueCollection();
            if (projectLevelPrivilege.HasValue)
            {
                queryParams.Add("projectLevelPrivilege", projectLevelPrivilege.ToString());
            }
            var jResult = await _restService.GetAsync<JToken>(envDTO, endpoint, queryParams, cancelToken, userOrGroupId);
            return jResult.SelectToken(PRIVILEGES_PROPERTY).ToObject<List<UserOrGroupPrivilegeDTO>>();
        }
        #endregion Privilege Information

        #region Helper Methods
        /// <summary>
        /// Throws ArgumentException, not ArgumentNullException, with the localized invalid-value
        /// message and the given parameter name.
        /// </summary>
        private void EnsureObjectNotNull(Object obj, string propertyName)
        {
            if (obj == null)
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, propertyName);
            }
        }
        /// <summary>
        /// Rejects only null, empty or whitespace ids and does not check their format. The message
        /// defaults to INVALID_ID_PROVIDED, and callers validating names or addresses pass
        /// INVALID_VALUE_PROVIDED instead.
        /// </summary>
        private void EnsureValidID(string id, string propertyName, string msg = null)
        {

            if (string.IsNullOrWhiteSpace(id))
            {
                if(msg == null)
                {
                    msg = _localizedConstantsService.INVALID_ID_PROVIDED;
                }
                throw new ArgumentException(msg, propertyName);
            }
        }

        /// <summary>
        /// The offset is added only when positive, and the limit only when it is 0 or more. So
        /// offset 0 and limit -1 produce an empty collection. Limit 0 is sent as "0", and a limit
        /// of -5 or a negative offset is left out.
        /// </summary>
        private NameValueCollection GetPaginationParams(int offset, int limit)
        {
            NameValueCollection queryParams = new NameValueCollection();

            if (offset > 0)
            {
                queryParams.Add("offset", offset.ToString());
            }
            if (limit > -1)
            {
                queryParams.Add("limit", limit.ToString());
            }

            return queryParams;
        }
        #endregion Helper Methods

    }

}
