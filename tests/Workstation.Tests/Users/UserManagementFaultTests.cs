/*
 * Checks the user-management rules against a RestSession's LocalServer. Update calls with no
 * changes or with a blank name throw before sending anything. A 400 answer's code and message
 * reach the caller as a WorkstationWebException. A login counts as free only when no returned user
 * has it in any case, and the group dialog's validator reports an empty name. Each test gets its
 * own session and server, disposed after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils.UserManagement;
using Workstation.Tests.Support;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Validators;
using Xunit;

namespace Workstation.Tests.Users
{
    /// <summary>The rules and error paths the user-management jobs rest on.</summary>
    [Collection("Static Constants")]
    public class UserManagementFaultTests : IDisposable
    {
        /// <summary>
        /// The "Library/" path puts every request under /Library/, which the route keys and
        /// asserted paths include.
        /// </summary>
        private readonly RestSession _f = new RestSession("Library/");
        private readonly RestAPIUserGroupServiceLookups _lookups;

        public UserManagementFaultTests()
        {
            _lookups = new RestAPIUserGroupServiceLookups(_f.Rest, _f.Texts.Object);
        }

        public void Dispose() => _f.Dispose();

        [Fact]
        public async Task UpdateWithoutChangesOrWithBlankNameIsRefusedBeforeAnyRequest()
        {
            // Sets a static; the Static Constants collection keeps this class from running in
            // parallel with the other tests in that collection.
            Workstation.Utils.Constants.LocalizedConstantsService = _f.Texts.Object;
            var blankName = new UserChangesHelper(_f.Texts.Object);
            // A name of only whitespace counts as blank, so this change set is refused just like
            // an empty one.
            blankName.Add(UserUpdateAction.ReplaceName, "  ");

            await Assert.ThrowsAsync<ArgumentException>(() => _lookups.UpdateUser(_f.Env, "U1", new UserChangesHelper(_f.Texts.Object)));
            await Assert.ThrowsAsync<ArgumentException>(() => _lookups.UpdateUser(_f.Env, "U1", blankName));
            await Assert.ThrowsAsync<ArgumentException>(() => _lookups.UpdateUserGroup(_f.Env, "G1", new UserGroupChangesHelper(_f.Texts.Object)));
            await Assert.ThrowsAsync<ArgumentException>(() => _lookups.UpdateSecurityRoleInfo(_f.Env, "R1",
                new SecurityRoleInfoChangesDTO { AddedPrivileges = new PrivilegeDTO[0], RemovedPrivileges = new PrivilegeDTO[0] }));
            // No request reached the server, so each refusal happened inside the lookups before
            // any HTTP call.
            Assert.Empty(_f.Server.Requests);
        }

        [Fact]
        public async Task ServerErrorAnswerReachesTheCallerWithItsMessage()
        {
            _f.Server.On("POST /Library/api/users/", 400, "{\"code\":\"ERR001\",\"message\":\"The login ann is already used\"}");

            var ex = await Assert.ThrowsAsync<WorkstationWebException>(() => _lookups.CreateUser(_f.Env, new UserDTO("", "Ann") { Login = "ann" }));

            Assert.Equal("ERR001", ex.RestCode);
            Assert.Contains("already used", ex.Message);
            Assert.Single(_f.Server.Requests);
        }

        [Theory]
        [InlineData("[{\"id\":\"U1\",\"name\":\"Ann\",\"username\":\"Ann\",\"type\":34,\"subtype\":8704}]", false)]
        [InlineData("[{\"id\":\"U2\",\"name\":\"Anne\",\"username\":\"anne\",\"type\":34,\"subtype\":8704}]", true)]
        public async Task LoginIdIsAvailableOnlyWhenNoUserHasItIgnoringCase(string answer, bool available)
        {
            _f.Server.On("GET /Library/api/users/", 200, answer);
            var service = new UserManagementService(_lookups, new Mock<IEnvironmentService>().Object, _f.Lookups);

            Assert.Equal(available, await service.IsLoginIDAvailable(new RestEnvironment(_f.Env), "ann"));
            // The login is sent as the abbreviationBegins value, so narrowing to an exact match
            // happens on the client.
            Assert.Equal("/Library/api/users/?abbreviationBegins=ann", _f.Server.Requests.Single().PathAndQuery);
        }

        [Fact]
        public void UserGroupValidatorRefusesAnEmptyName()
        {
            // The two messages get distinct texts so the assertion can tell the empty-name error
            // from the unavailable-name one.
            _f.Texts.SetupGet(t => t.UserGroupNotEmpty).Returns("name needed");
            _f.Texts.SetupGet(t => t.USER_GROUP_NAME_UNAVAILABLE).Returns("name taken");
            var validator = new AdministerUserGroupDialogViewModelValidator(_f.Texts.Object, new Mock<IUserManagementService>().Object);
            var vm = new AdministerUserGroupDialogViewModel(_f.Texts.Object, _lookups, new Mock<IUserManagementService>().Object, new Messenger(), validator);

            var result = validator.Validate(vm);

            Assert.Contains(result.Errors, e => e.ErrorMessage == "name needed");
        }
    }
}
