/*
 * Each test starts a RestSession, gives its server a canned status and body for each method and
 * path, drives a view model, ProjectPropertiesService or a REST service against it, and then
 * checks both the values returned and the requests the server recorded. The first group follows
 * the usual jobs: creating an application, cache settings, quotas, role access and the data engine
 * version. The tests after the faults marker cover branches: an older server version, a missing
 * setting, a server error and the create dialog's validation rules.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest.PropertySets;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using static Workstation.Tests.Support.Poll;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Validators;
using Xunit;

namespace Workstation.Tests.Applications
{
    /// <summary>
    /// The application jobs through the dialog view model, ProjectPropertiesService and the REST services, against a server on 127.0.0.1.
    /// </summary>
    public class ApplicationJobTests
    {
        /// <summary>
        /// Project settings as the GET returns them: five integer settings of dataType 3 and one of
        /// dataType 8. The cache test reads 262144 back as a report cache memory of "256", a factor
        /// of 1024, which its save checks again the other way.
        /// </summary>
        const string Settings = "{\"id\":\"P1\",\"projectSettings\":[{\"id\":10,\"dataType\":3,\"value\":\"262144\"},{\"id\":41,\"dataType\":3,\"value\":\"0\"}," +
                                "{\"id\":76,\"dataType\":3,\"value\":\"300\"},{\"id\":77,\"dataType\":3,\"value\":\"499\"},{\"id\":158,\"dataType\":3,\"value\":\"3\"},{\"id\":154,\"dataType\":8,\"value\":\"x\"}]}";
        /// <summary>
        /// Its id P1 is the one every scripted path below uses, so a request built for another
        /// project would find no answer.
        /// </summary>
        static readonly ProjectDTO Project = new ProjectDTO { Id = "P1", Name = "Sales" };

        /// <summary>
        /// The configuration service and the properties service share the session's text mock, so
        /// texts set up on it reach both.
        /// </summary>
        static ProjectPropertiesService PropertiesService(RestSession session) =>
            new ProjectPropertiesService(new RestAPIServerConfigService(session.Rest, session.Texts.Object), session.Texts.Object);

        [Fact]
        public async Task CreateApplicationPostsTheNewProjectAndFindsIt()
        {
            using var session = new RestSession();
            // The POST answers 202 with an empty body, so the new project's id can only come from
            // the later lookup by name, here P9.
            session.Server.On("GET /api/iserver/default", 200, "{\"name\":\"is\",\"projects\":[{\"id\":\"P0\",\"name\":\"Other\"}]}")
               .On("POST /api/projects", 202, "")
               .On("GET /api/projects/Sales", 200, "{\"id\":\"P9\",\"name\":\"Sales\"}");
            var vm = PartlyConstructed.New<CreateApplicationDialogViewModel>(session.Actions, session.Lookups, session.Environments.Object, session.Messenger,
                session.Texts.Object, new CreateApplicationDialogViewModelValidator(session.Texts.Object));

            vm.SelectedEnvironment = session.Environment; // as its environment selector hands it on
            // The project list loads after the environment is set, so the test waits for it before
            // naming the application and running the command.
            await Until(() => vm.ProjectList.Count == 1);
            vm.ApplicationName = "Sales";
            vm.Description = "d";
            vm.CreateApplicationCommand.Execute(null);
            await Until(() => vm.CreationStatus == ProjectCreationStatus.Finish);

            // The list still holds only the project that existed before, so creating one does not
            // add its name here.
            Assert.Equal("Other", vm.ProjectList.Single());
            // The environment gets the project found by the lookup by name (P9), not one built
            // from the dialog's input.
            session.Environments.Verify(e => e.AddNewProjectToEnvironment(session.Environment, It.Is<ProjectDTO>(p => p.Id == "P9")));
            var post = session.Server.Requests.Single(r => r.Method == "POST");
            Assert.Equal("{\"name\":\"Sales\",\"description\":\"d\"}", post.Body);
            // Besides the name and description body, the POST has to carry the async mode header
            // and the session's auth token header.
            Assert.Equal("True", post.Headers["X-EVRELOR-AsyncMode"]);
            Assert.Equal("token-1", post.Headers["X-EVRELOR-AuthToken"]);
        }

        [Fact]
        public async Task CacheSettingsReadAndSaveThroughTheProjectSettings()
        {
            using var session = new RestSession();
            session.Server.On("GET /api/projects/P1/settings", 200, Settings).On("PUT /api/projects/P1/settings", 200, "{}");
            var env = session.Env;
            var service = PropertiesService(session);

            // Reading parses the settings above; the cache memory setting 262144 is shown as
            // "256".
            var cache = await service.GetCacheGoverningSetting(env, Project);
            Assert.True(cache.IsCacheEnabled);
            Assert.Equal("256", cache.ReportCacheMaxMemory);
            Assert.Equal("300", cache.DocumentCacheMaxMemory);
            Assert.True(cache.IsLibraryCacheSettingAvailable && cache.IsBookmarkCacheEnabled && !cache.IsSubscriptionCacheEnabled);

            cache.IsCacheEnabled = false;
            cache.ReportCacheMaxMemory = "128";
            // Version "11.1" sends a PUT; the test after the faults marker shows "2.1" sending a
            // POST to the same path instead.
            await service.SaveCacheGoverningSetting(env, Project, cache, "11.1");

            // The body is read back in the form the GET of the same path gives.
            var saved = JsonConvert.DeserializeObject<ProjectReferenceDTO>(session.Server.Requests.Single(r => r.Method == "PUT").Body).ProjectSettings.ToDictionary(s => s.Id);
            // The "128" set above is saved as 131072, that is 128 × 1024, the reverse of the read
            // conversion.
            Assert.Equal("131072", saved[ProjectSettingId.DssServerProjectMaxReportCacheMemConsumption].Value);
            Assert.Equal("31", saved[ProjectSettingId.DssServerProjectDisableReportCaching].Value);
            Assert.Equal("0", saved[ProjectSettingId.DssServerProjectEnableRWDCaching].Value);
            Assert.Equal("3", saved[ProjectSettingId.DssServerProjectLibraryCacheType].Value);
            // Every setting in the body has to be VT_I4, so the dataType 8 setting from the GET
            // may not go back with its own type.
            Assert.All(saved.Values, s => Assert.Equal(SettingValueType.VT_I4, s.DataType));
        }

        [Fact]
        public async Task QuotasReadInMegabytesAndSaveInBytes()
        {
            using var session = new RestSession();
            // User U1's size of -1 stands for no limit; U2's 2097152 bytes is 2 MB.
            session.Server.On("GET /api/projects/P1/quotas", 200, "{\"size\":\"1048576000\"}")
               .On("GET /api/projects/P1/users/quotas", 200, "[{\"size\":\"-1\",\"user\":{\"id\":\"U1\",\"name\":\"ann\"}},{\"size\":\"2097152\",\"user\":{\"id\":\"U2\",\"name\":\"bob\"}}]")
               .On("PUT /api/projects/P1/quotas", 200, "{}")
               .On("PUT /api/projects/P1/users/U1/quotas", 200, "{}")
               .On("PUT /api/projects/P1/users/U2/quotas", 200, "{}");
            // The service shows a size of -1 with this text, so the mock has to return it for the
            // comparison below to hold.
            session.Texts.SetupGet(t => t.Unlimited).Returns("Unlimited");
            var env = session.Env;
            var service = PropertiesService(session);

            // 1048576000 bytes divided by 1048576 gives "1000" megabytes.
            Assert.Equal("1000", await service.GetProjectQuotaSetting(env, Project));
            var users = await service.GetUsersQuotaSetting(env, Project);
            Assert.Equal(new[] { "Unlimited", "2" }, users.Select(u => u.Size));

            // "2000" megabytes is sent as 2000 × 1048576 = 2097152000 bytes, as the first
            // assertion below checks.
            await service.SaveProjectQuotaSetting(env, Project, "2000");
            // SaveUsersQuotaSetting takes the grid's items, a type Mono can't load; its per-user call:
            await new RestAPIServerConfigService(session.Rest, session.Texts.Object).SetUserQuotas(env, Project, "524288000", "U1");

            Assert.Equal("{\"size\":\"2097152000\"}", session.Server.Requests.Single(r => r.PathAndQuery == "/api/projects/P1/quotas" && r.Method == "PUT").Body);
            Assert.Equal("{\"size\":\"524288000\"}", session.Server.Requests.Single(r => r.PathAndQuery == "/api/projects/P1/users/U1/quotas").Body);
        }

        [Fact]
        public async Task ApplicationAccessListsRoleMembersAndTheirRoles()
        {
            using var session = new RestSession();
            session.Server.On("GET /api/securityRoles", 200, "[{\"id\":\"R1\",\"name\":\"Admin\"}]")
               .On("GET /api/securityRoles/R1/projects/P1/members", 200, "[{\"id\":\"U1\",\"name\":\"ann\",\"subtype\":8704}]")
               .On("GET /api/users/U1/securityRoles", 200, "{\"projects\":[{\"id\":\"P1\",\"securityRoles\":[{\"id\":\"R1\",\"name\":\"Admin\"}]}]}");
            var env = session.Env;
            var lookups = new RestAPIUserGroupServiceLookups(session.Rest, session.Texts.Object);

            // The order ProjectPropertiesViewModel.LoadUserRoleAccessInfos takes.
            var role = Assert.Single(await lookups.GetSecurityRoles(env));
            var member = Assert.Single(await lookups.GetSecurityRoleMembersByProject(env, "P1", role.Id));
            // The subtype 8704 in the members answer has to come back as ObjectSubtype.User.
            Assert.Equal(ObjectSubtype.User, member.Subtype);
            var access = await lookups.GetUserSecurityRoles(env, member.Id, "P1");

            Assert.Equal("Admin", access.ProjectRoleAccess.Single().SecurityRoles.Single().Name);
            // The user's roles are asked for within one project through the projectId query
            // parameter.
            Assert.Contains(session.Server.Requests, r => r.PathAndQuery == "/api/users/U1/securityRoles?projectId=P1");
        }

        [Fact]
        public async Task DataEngineVersionReadAndUpdatedInTheProjectPropertySet()
        {
            using var session = new RestSession();
            session.Server.On("GET /api/projects/P1/settings/engine", 200, "{\"engine\":{\"versionProperties\":[{\"id\":8,\"value\":2,\"description\":\"v2\"},{\"id\":9,\"value\":3,\"description\":\"v3\"}]}}")
               .On("GET /api/objects/P1/type/32/propertySets/C02146A211D46D60C0001786395B684F/properties", 200, "[{\"id\":8,\"value\":2},{\"id\":9,\"value\":3}]")
               .On("PUT /api/objects/P1/type/32/propertySets", 200, "{}");
            var env = session.Env;
            var actions = session.Actions;

            var versions = await actions.GetProjectEngineSettings(env, "P1");
            Assert.Equal(new[] { "v2", "v3" }, versions.Select(v => v.Description));
            // Three ids are asked for but the server lists only 8 and 9, and the result holds just
            // those two.
            var fallback = await actions.GetPropertySetValues(env, "P1", ObjectType.Project, "C02146A211D46D60C0001786395B684F", new[] { 8, 9, 10 });
            Assert.Equal(2, fallback.Count);
            await actions.UpdatePropertySetValues(env, "P1", ObjectType.Project, "C02146A211D46D60C0001786395B684F", new List<PropertySetValueDTO> { new PropertySetValueDTO { Id = 8, Value = 3 } });

            // The comma may or may not be percent-encoded in the query string, so either form is
            // accepted.
            Assert.Contains(session.Server.Requests, r => r.PathAndQuery.EndsWith("/properties?propertyIdList=8%2C9%2C10") || r.PathAndQuery.EndsWith("/properties?propertyIdList=8,9,10"));
            // The PUT body is a list of property sets, each naming its set id and the changed
            // values as actions.
            Assert.StartsWith("[{\"id\":\"C02146A211D46D60C0001786395B684F\",\"actions\":[{\"id\":8,\"value\":3", session.Server.Requests.Single(r => r.Method == "PUT").Body);
        }

        // ---- faults and branches ----

        [Fact]
        public async Task CacheSettingsPostToServersBeforeApi11()
        {
            using var session = new RestSession();
            session.Server.On("POST /api/projects/P1/settings", 200, "{}");
            var env = session.Env;
            // Only the chosen HTTP method is checked, so the memory values here are kept minimal.
            var cache = new RestCacheGoverningSetting { IsCacheEnabled = true, ReportCacheMaxMemory = "1", DocumentCacheMaxMemory = "1" };

            await PropertiesService(session).SaveCacheGoverningSetting(env, Project, cache, "2.1");

            // With an API version below 11 the save has to use POST and no PUT.
            Assert.Single(session.Server.Requests, r => r.Method == "POST");
        }

        [Fact]
        public async Task MissingCacheSettingAndServerErrorAreReported()
        {
            using var session = new RestSession();
            // The settings answer has only id 10, so the disable-report-caching setting the cache
            // read needs is missing, and the quotas call gets a 400 with an error body.
            session.Server.On("GET /api/projects/P1/settings", 200, "{\"projectSettings\":[{\"id\":10,\"dataType\":3,\"value\":\"1024\"}]}")
               .On("GET /api/projects/P1/quotas", 400, "{\"code\":\"ERR001\",\"message\":\"no quota\"}");
            // The {0} in this text is filled with the missing setting's name, giving the message
            // checked below.
            session.Texts.SetupGet(t => t.ProjectSettingNotExist).Returns("setting {0} missing");
            var env = session.Env;
            var service = PropertiesService(session);

            var missing = await Assert.ThrowsAsync<System.Exception>(() => service.GetCacheGoverningSetting(env, Project));
            Assert.Equal("setting DssServerProjectDisableReportCaching missing", missing.Message);
            var error = await Assert.ThrowsAsync<WorkstationWebException>(() => service.GetProjectQuotaSetting(env, Project));
            // The exception's message is the "message" field of the server's error body, not its
            // code.
            Assert.Equal("no quota", error.Message);
        }

        [Theory]
        [InlineData(true, "", "ApplicationName|name empty")]
        [InlineData(true, "sales", "ApplicationName|name exists")]
        [InlineData(false, "New", "SelectedEnvironment|")]
        public void CreateApplicationDialogRejectsEmptyOrTakenNamesAndNoEnvironment(bool withEnvironment, string name, string error)
        {
            var constants = RestSession.PlaceholderTexts();
            constants.SetupGet(t => t.APPLICATION_NAME_EMPTY).Returns("name empty");
            constants.SetupGet(t => t.APPLICATION_NAME_EXISTS).Returns("name exists");
            // Built without its constructor: the environment selector it makes holds a WPF Visibility Mono can't load.
            var vm = (CreateApplicationDialogViewModel)FormatterServices.GetUninitializedObject(typeof(CreateApplicationDialogViewModel));
            var type = typeof(CreateApplicationDialogViewModel);
            // Writing the private field bypasses the SelectedEnvironment setter, so no project
            // list is loaded; without an environment the only error is on SelectedEnvironment.
            if (withEnvironment) type.GetField("_selectedEnvironment", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new RestEnvironment(RestSession.EnvironmentAt("http://127.0.0.1:1/")));
            // The list holds "Sales" while the second case tries "sales", so the exists rule has
            // to compare names without regard to case.
            type.GetProperty("ProjectList").SetValue(vm, new List<string> { "Sales" }); // as GetIServerDetails fills it
            vm.ApplicationName = name;

            var result = new CreateApplicationDialogViewModelValidator(constants.Object).Validate(vm);

            Assert.Contains(result.Errors, e => (e.PropertyName + "|" + e.ErrorMessage).StartsWith(error));
            // The empty name gives only the empty-name error, so the exists rule does not fire for
            // it as well.
            Assert.Single(result.Errors);
        }
    }
}
