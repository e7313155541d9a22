/*
 * Drives the user-management jobs end to end against a RestSession's LocalServer. It covers
 * browsing users, groups and roles; creating a user with an address and a welcome email; creating
 * and patching a group; deleting users and groups; creating, patching and deleting a security
 * role; and reading a user's addresses before disabling the user. Each test registers canned
 * answers and makes its calls through RestAPIUserGroupServiceLookups, UserManagementService or the
 * data-service actions. It then parses the recorded request bodies and paths to check what was
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Model.Utils.UserManagement;
using Workstation.Tests.Support;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Widgets.Menus;
using Xunit;

namespace Workstation.Tests.Users
{
    /// <summary>The user management jobs through RestAPIUserGroupServiceLookups and UserManagementService to a LocalServer.</summary>
    public class UserManagementJobTests : IDisposable
    {
        /// <summary>
        /// The group whose members listing GetAllUsers requests in BrowseUsersGroupsAndRoles.
        /// </summary>
        private const string Everyone = "C82C6B1011D2894CC0009D9F29718E4F";
        private readonly RestSession _f = new RestSession("Library/");
        private readonly RestAPIUserGroupServiceLookups _lookups;

        public UserManagementJobTests()
        {
            _lookups = new RestAPIUserGroupServiceLookups(_f.Rest, _f.Texts.Object);
        }

        public void Dispose() => _f.Dispose();

        /// <summary>
        /// Built fresh for each call from the same lookups, so the calls share the server but no
        /// service instance.
        /// </summary>
        private UserManagementService Service() =>
            new UserManagementService(_lookups, new Mock<IEnvironmentService>().Object, _f.Lookups);

        /// <summary>
        /// JToken.Parse throws on an empty body, so this is used only on requests that sent one.
        /// </summary>
        private static JToken Body(LocalServer.Request r) => JToken.Parse(r.Body);

        [Fact]
        public async Task BrowseUsersGroupsAndRoles()
        {
            _f.Server.On($"GET /Library/api/usergroups/{Everyone}/members", 200,
                "[{\"id\":\"U2\",\"name\":\"Zed\",\"type\":34,\"subtype\":8704},{\"id\":\"U1\",\"name\":\"Ann\",\"type\":34,\"subtype\":8704}]");
            _f.Server.On("GET /Library/api/usergroups/topLevel", 200, "[{\"id\":\"G1\",\"name\":\"Sales\",\"type\":34,\"subtype\":8705}]");
            _f.Server.On("GET /Library/api/securityRoles", 200, "[{\"id\":\"R1\",\"name\":\"Viewer\",\"type\":44}]");
            var env = new RestEnvironment(_f.Env);

            var users = await Service().GetAllUsers(env);
            var groups = await Service().GetUserGroupsTopLevel(env);
            var roles = await Service().GetSecurityRoles(env);

            // The users come back in the server's order, Zed before Ann, so GetAllUsers does not
            // sort them.
            Assert.Equal(new[] { "Zed", "Ann" }, users.Select(u => u.Name));
            Assert.Equal("G1", groups.Single().Id);
            Assert.Equal("Viewer", roles.Single().Name);
            // The members call is the first request because GetAllUsers is awaited before the
            // other lookups start.
            var membersCall = _f.Server.Requests.First();
            Assert.Equal($"/Library/api/usergroups/{Everyone}/members?includeAccess=false", membersCall.PathAndQuery);
            // The session token set by RestSession travels in this header.
            Assert.Equal("token-1", membersCall.Headers["X-EVRELOR-AuthToken"]);
        }

        [Fact]
        public async Task CreateUserWithAddressAndWelcomeEmail()
        {
            _f.Server.On("POST /Library/api/users/", 201, "{\"id\":\"U9\",\"name\":\"Ann Lee\",\"username\":\"ann\"}");
            _f.Server.On("POST /Library/api/users/U9/addresses", 201, "{\"addresses\":[{\"id\":\"A1\",\"value\":\"ann@example.com\",\"isDefault\":true}]}");
            _f.Server.On("POST /Library/api/emails", 204, "");
            _f.Texts.SetupGet(t => t.EMAIL_GREETING).Returns("Hello {0}");
            _f.Texts.SetupGet(t => t.EMAIL_INVITE).Returns("{0} invites you");
            // A static on the helper, set before the email is built so the greeting and invite
            // texts come from these setups.
            SendEmailHelper.LocalizedConstantsService = _f.Texts.Object;
            var user = new UserDTO { Login = "ann", Name = "Ann Lee", EncryptedPassword = "s3cret!".ToSecureString().Encrypt(), IsEnabled = true };

            var created = await _lookups.CreateUser(_f.Env, user);
            var addresses = await _lookups.CreateUserAddress(_f.Env, created.Id, created.Id, "ann@example.com", true);
            var content = SendEmailHelper.GenerateUserCreationEmailContent("Welcome", user, new RestEnvironment(_f.Env));
            var sent = await _f.Actions
                .SendEmail(_f.Env, new List<string> { created.Id }, EmailNotificationType.USER_CREATION, "Welcome", content);

            // The DTO holds the password encrypted, while the create body carries it as plain
            // text.
            var createBody = Body(_f.Server.Requests.First());
            Assert.Equal("ann", (string)createBody["username"]);
            Assert.Equal("Ann Lee", (string)createBody["fullName"]);
            Assert.Equal("s3cret!", (string)createBody["password"]);
            Assert.Equal("ann@example.com", addresses.Single().Address);
            Assert.Equal(RestStatus.Success, sent.Status);
            // The last POST is the email, sent after the user and address posts.
            var email = Body(_f.Last("POST"));
            Assert.Equal("USER_CREATION", (string)email["NotificationType"]);
            Assert.Equal(new[] { "U9" }, email["UserIds"].ToObject<string[]>());
            // The surrounding > and < show the login and password sit in the content as element
            // text, alongside the greeting filled with the user's full name.
            Assert.Contains(">ann<", (string)email["Content"]);
            Assert.Contains(">s3cret!<", (string)email["Content"]);
            Assert.Contains("Hello Ann Lee", (string)email["Content"]);
        }

        [Fact]
        public async Task CreateThenEditUserGroup()
        {
            _f.Server.On("POST /Library/api/usergroups/", 201, "{\"id\":\"G7\",\"name\":\"Ops\"}");
            _f.Server.On("PATCH /Library/api/usergroups/G7", 200, "{\"id\":\"G7\",\"name\":\"Ops team\"}");
            // Answers with an empty projects list, so only the request path is checked.
            _f.Server.On("GET /Library/api/usergroups/G7/securityRoles", 200, "{\"projects\":[]}");
            var group = new UserGroupDTO("", "Ops") { Members = new List<IUserOrUserGroupDTO> { new UserDTO("U1", "Ann") } };
            var changes = new UserGroupChangesHelper(_f.Texts.Object);
            changes.Add(UserGroupUpdateAction.ReplaceName, "Ops team");
            // The two changes, a name replacement and a member addition, become two entries of the
            // PATCH body's changes array.
            changes.Add(UserGroupUpdateAction.AddMember, new List<string> { "U2" });

            var created = await _lookups.CreateUserGroup(_f.Env, group);
            var updated = await _lookups.UpdateUserGroup(_f.Env, created.Id, changes);
            await _lookups.GetUserGroupSecurityRoles(_f.Env, created.Id);

            var createBody = Body(_f.Server.Requests.First());
            Assert.Equal("Ops", (string)createBody["name"]);
            // The new group's members go in the create body as ids only.
            Assert.Equal(new[] { "U1" }, createBody["members"].ToObject<string[]>());
            var patch = Body(_f.Last("PATCH"))["changes"];
            Assert.Contains(patch, c => (string)c["op"] == "replace" && (string)c["path"] == "/name" && (string)c["value"] == "Ops team");
            // The add operation's value is an array of member ids, so its first element is U2.
            Assert.Contains(patch, c => (string)c["op"] == "add" && (string)c["path"] == "/members" && (string)c["value"][0] == "U2");
            Assert.Equal("Ops team", updated.Name);
            Assert.Equal("/Library/api/usergroups/G7/securityRoles", _f.Last("GET").PathAndQuery);
        }

        /// <summary>Delete on a user or group of the groups tree asks for the single delete, which reads the tree's selection;
        /// the users list's Delete asks for the list's. Mono can't load UserManagementCtrlViewModel (its ListCollectionView),
        /// so the test makes the service calls it makes for each.</summary>
        [Fact]
        public async Task DeleteUserAndGroup()
        {
            _f.Server.On("DELETE /Library/api/objects/U1", 204, "");
            _f.Server.On("DELETE /Library/api/objects/G1", 204, "");
            var env = new RestEnvironment(_f.Env);
            env.ConfigurationProject.Privileges.Add(UserPrivilegeTypes.UseUserManager);
            var user = new RestUser(env, new UserDTO("U1", "Ann") { Type = ObjectType.User, Subtype = ObjectSubtype.User });
            var group = new RestUserGroup(env, new UserGroupDTO("G1", "Sales") { Type = ObjectType.User, Subtype = ObjectSubtype.Group });
            // Only the messenger, the texts and an environment service are given, and the other
            // arguments are null; the delete commands still run with them.
            var menu = new WorkstationMenuItemViewModel(Mock.Of<IEnvironmentService>(), null, null, Mock.Of<IInfrastructureService>(i => i.Messenger == _f.Messenger),
                null, null, null, null, null, _f.Texts.Object, null, null, null, null, null);
            var asked = new List<UserManagementObjectAction>();
            // The handler is registered under the menu's WindowId token, so it collects, in order,
            // the actions the menu sends on that channel.
            _f.Messenger.Register<GenericMessage<UserManagementObjectAction>>(this, menu.WindowId, m => asked.Add(m.Content));

            menu.SelectedObject = user;
            // With a user selected, the single delete asks for DeleteUser, and with a group
            // selected it asks for DeleteGroup; the users list's command asks for DeleteUsers.
            menu.DeleteUserOrGroupCommand.Execute(null);
            menu.SelectedObject = group;
            menu.DeleteUserOrGroupCommand.Execute(null);
            menu.SelectedObject = user;
            menu.DeleteUsersCommand.Execute(null);
            // The commands only send messages, so these direct service calls produce the three
            // DELETEs the server records.
            var r1 = await Service().DeleteUser(env, user);
            var r2 = await Service().DeleteUserGroup(env, group);
            var r3 = await Service().DeleteObject(env, user);

            Assert.Equal(new List<UserManagementObjectAction> { UserManagementObjectAction.DeleteUser, UserManagementObjectAction.DeleteGroup, UserManagementObjectAction.DeleteUsers }, asked);
            Assert.All(new[] { r1, r2, r3 }, r => Assert.Equal(RestStatus.Success, r.Status));
            // Users and groups both go to the objects endpoint with the same type number in the
            // query, and DeleteObject on a user gives the same path as DeleteUser.
            Assert.Equal(new[] { "/Library/api/objects/U1?type=34", "/Library/api/objects/G1?type=34", "/Library/api/objects/U1?type=34" },
                _f.Server.Requests.Select(r => r.PathAndQuery));
        }

        [Fact]
        public async Task CreateEditAndDeleteSecurityRole()
        {
            // Any privilege serves, so the first enum value is taken rather than a particular
            // member.
            var first = Enum.GetValues(typeof(UserPrivilegeTypes)).Cast<UserPrivilegeTypes>().First();
            _f.Server.On("POST /Library/api/securityRoles", 201, "{\"id\":\"R5\"}");
            _f.Server.On("PATCH /Library/api/securityRoles/R5", 200, "{\"id\":\"R5\",\"name\":\"Auditors\"}");
            _f.Server.On("DELETE /Library/api/securityRoles/R5", 204, "");
            var changes = new SecurityRoleInfoChangesDTO
            {
                UpdatedName = "Auditors",
                AddedPrivileges = new[] { new PrivilegeDTO { Id = first, Name = "P" } },
                RemovedPrivileges = Enumerable.Empty<PrivilegeDTO>()
            };

            var id = await _lookups.CreateSecurityRole(_f.Env, "Audit", new List<UserPrivilegeTypes> { first }, "reads logs");
            var updated = await _lookups.UpdateSecurityRoleInfo(_f.Env, id, changes);
            // The role is wrapped from the PATCH answer, so it carries id R5, and DeleteObject
            // goes to the securityRoles endpoint rather than to objects.
            var deleted = await Service().DeleteObject(new RestEnvironment(_f.Env), new RestSecurityRole(new RestEnvironment(_f.Env), updated));

            var post = Body(_f.Server.Requests.First());
            Assert.Equal("Audit", (string)post["name"]);
            // Privileges are posted as objects whose id is the enum's integer value.
            Assert.Equal((int)first, (int)post["privileges"][0]["id"]);
            // The role PATCH puts its operations under value, not under changes as the user and
            // group PATCHes do.
            var ops = Body(_f.Last("PATCH"))["value"];
            Assert.Contains(ops, o => (string)o["path"] == "/name" && (string)o["value"] == "Auditors");
            // An added privilege goes as an addElement operation whose acl is the privilege's
            // number as a string.
            Assert.Contains(ops, o => (string)o["op"] == "addElement" && (string)o["value"][0]["acl"] == ((int)first).ToString());
            Assert.Equal(RestStatus.Success, deleted.Status);
            Assert.Equal("/Library/api/securityRoles/R5", _f.Last("DELETE").PathAndQuery);
        }

        [Fact]
        public async Task PropertiesDisableUserAndChangeDescription()
        {
            // Addresses come in a wrapper object's addresses array; here it holds one default
            // address.
            _f.Server.On("GET /Library/api/users/U1/addresses", 200, "{\"addresses\":[{\"id\":\"A1\",\"value\":\"ann@example.com\",\"isDefault\":true}]}");
            _f.Server.On("PATCH /Library/api/users/U1", 200, "{\"id\":\"U1\",\"name\":\"Ann\",\"enabled\":false}");
            var changes = new UserChangesHelper(_f.Texts.Object);
            changes.Add(UserUpdateAction.ReplaceIsEnabled, false);
            changes.Add(UserUpdateAction.ReplaceDescription, "on leave");

            var addresses = await _lookups.GetUserAddresses(_f.Env, "U1");
            var updated = await _lookups.UpdateUser(_f.Env, "U1", changes);

            Assert.True(addresses.Single().IsDefault);
            var patch = Body(_f.Last("PATCH"))["changes"];
            // Disabling is a change of the /enabled path to false, sent in the same PATCH as the
            // description.
            Assert.Contains(patch, c => (string)c["path"] == "/enabled" && (bool)c["value"] == false);
            Assert.Contains(patch, c => (string)c["path"] == "/description" && (string)c["value"] == "on leave");
            // The returned user is read from the PATCH answer, whose enabled is false.
            Assert.False(updated.IsEnabled);
        }
    }
}
