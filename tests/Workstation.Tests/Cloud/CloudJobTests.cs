/*
 * Drives cloud sign-in, environment listing and environment control through CloudManagerServices
 * and EnvironmentService. Each test starts its own LocalServer and registers replies for the /sso
 * and /api routes it expects. It builds the services from a mocked ISettings whose CloudManager is
 * the DTO made by Settings, then checks the recorded requests and that DTO. Sign-in and sign-out
 * change the DTO in place, so tests assert on the same instance they passed in. Environment tests
 * go through an EnvHarness and wait with Poll.Until for changes the environment service sends in
 * the background.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Environments;
using Workstation.Tests.Support;
using Workstation.Utils.Secure;
using Workstation.ViewModel;
using Workstation.ViewModel.Dialogs;
using Workstation.View.Services;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Widgets;
using Workstation.ViewModel.Validators;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Workstation.Tests.Cloud
{
    /// <summary>
    /// The cloud jobs through EnvironmentService, CloudManagerServices and CloudRestService against a cloud service on 127.0.0.1
    /// (the settings' ServerURL points there).
    /// </summary>
    public class CloudJobTests
    {
        /// <summary>
        /// A login reply whose ResponseBody, tok1, becomes the session token sent with later
        /// requests.
        /// </summary>
        const string LoginOk = "{\"ResponseCode\":0,\"ResponseBody\":\"tok1\"}";
        /// <summary>
        /// First, middle and last name, joined with spaces, give the logon user name asserted after
        /// sign-in.
        /// </summary>
        const string Person = "{\"ResponseCode\":1,\"Person\":{\"PersonID\":5,\"FirstName\":\"Ann\",\"MiddleName\":\"B\",\"LastName\":\"Lee\",\"Email\":\"ann@x.org\"}}";
        /// <summary>
        /// "{url}" is replaced in each test with the server's base URL, so the environment's
        /// dossier server is this same LocalServer.
        /// </summary>
        const string EnvList = "{\"success\":true,\"data\":{\"environmentListSize\":1,\"environmentList\":[{\"environmentId\":7,\"environmentName\":\"Env7\",\"environmentState\":\"Running\"," +
                               "\"dossierConfiguration\":{\"DossierServerURL\":\"{url}\"},\"instanceList\":[{\"instancePublicIP\":\"1\",\"iServerPort\":34960,\"instancePurpose\":\"I-Server\"}]}]}}";

        /// <summary>
        /// An empty environment list, for replies before an environment exists or where the list
        /// does not matter.
        /// </summary>
        const string NoEnvs = "{\"success\":true,\"data\":{\"environmentList\":[]}}";

        /// <summary>With a password, the settings of a user who has signed in (as SignIn leaves them).</summary>
        static CloudManagementSettingsDTO Settings(LocalServer srv, string email = null, string password = null) =>
            new CloudManagementSettingsDTO { ServerURL = srv.BaseUrl, Email = email, EncryptedPassword = password?.ToSecureString().Encrypt(), UserName = password == null ? null : "Ann B Lee" };

        /// <summary>
        /// The mock is returned too, so tests can verify Save calls. Each call creates its own
        /// HttpClient and rest service.
        /// </summary>
        static (CloudManagerServices, Mock<ISettings>) Services(CloudManagementSettingsDTO cloud)
        {
            var settings = new Mock<ISettings>();
            settings.Setup(s => s.CloudManager).Returns(cloud);
            return (new CloudManagerServices(new CloudRestService(new HttpClient()), settings.Object), settings);
        }

        [Fact]
        public async Task SignInKeepsTheSessionAndAddsTheCloudEnvironmentsAndSignOutClearsIt()
        {
            using var srv = new LocalServer();
            // On returns the server, so routes chain. LogoutUser answers with an empty object.
            srv.On("POST /sso/LoginUser", 200, LoginOk).On("POST /sso/GetPerson", 200, Person).On("POST /sso/LogoutUser", 200, "{}")
               .On("GET /api/environments", 200, EnvList.Replace("{url}", srv.BaseUrl));
            // No email or password yet, so the service starts signed out.
            var cloud = Settings(srv);
            var (service, settings) = Services(cloud);
            var envs = new EnvHarness(service);
            await envs.Service.GetEnvironments(); // the main window lists the environments at start
            ChangeEnvironmentMessage added = null;
            envs.Messenger.Register<ChangeEnvironmentMessage>(this, m => added = m);
            // The password is handed to SignIn encrypted, yet the login body must carry it as
            // plain "pw1".
            string encrypted = "pw1".ToSecureString().Encrypt();

            // SignIn posts the login and then fetches the person with the returned token.
            Assert.True(await service.SignIn("ann@x.org", encrypted));
            // As SecurityCloudSignInViewModel.SignInCommand after a sign-in: the broadcast makes EnvironmentService load the cloud's environments.
            envs.Messenger.Send(new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignIn));
            await Poll.Until(() => added != null);

            var login = srv.Requests.First(r => r.PathAndQuery == "/sso/LoginUser");
            Assert.Contains("\"email\":\"ann@x.org\"", login.Body);
            Assert.Contains("\"password\":\"pw1\"", login.Body);
            Assert.Contains("\"sessionToken\":\"tok1\"", srv.Requests.First(r => r.PathAndQuery == "/sso/GetPerson").Body);
            // Sign-in writes the email and the encrypted password into the settings DTO and saves
            // the settings exactly once.
            Assert.Equal("ann@x.org", cloud.Email);
            Assert.Equal(encrypted, cloud.EncryptedPassword);
            Assert.Equal("Ann B Lee", service.LogonUserName);
            settings.Verify(s => s.Save(), Times.Once);
            Assert.Equal(EnvironmentAction.Add, added.ChangeType);
            Assert.Equal("Env7", Assert.Single(added.WorkstationEnvironments.Values).Name);

            // Sign-out sends the session token and then clears the email, the password and the
            // logon name.
            Assert.True(await service.SignOut());
            Assert.Contains("\"token\":\"tok1\"", srv.Requests.First(r => r.PathAndQuery == "/sso/LogoutUser").Body);
            Assert.Null(cloud.Email);
            Assert.Null(cloud.EncryptedPassword);
            Assert.Null(service.LogonUserName);
        }

        [Fact]
        public async Task ResetPasswordSendsTheEmail()
        {
            using var srv = new LocalServer();
            srv.On("POST /sso/ResetPassword", 200, "{\"IsAvailable\":true,\"ReturnInformation\":\"sent\"}");
            var (service, _) = Services(Settings(srv));

            // The email goes in the POST body, and IsAvailable true makes the response a success.
            var response = await service.SendResetPasswordEmail("ann@x.org");

            Assert.True(response.IsSuccess);
            Assert.Contains("\"email\":\"ann@x.org\"", srv.Requests.Single().Body);
        }

        [Fact]
        public async Task RefreshAddsANewCloudEnvironmentThatConnectsAsARestEnvironment()
        {
            using var srv = new LocalServer();
            // Counts environment listings: the first returns none and later ones return Env7, so
            // Env7 counts as new at the refresh.
            int gets = 0;
            srv.On("POST /sso/LoginUser", 200, LoginOk)
               .On("GET /api/environments", r => new LocalServer.Reply { Body = ++gets == 1 ? NoEnvs : EnvList.Replace("{url}", srv.BaseUrl) })
               .On("GET /api/status", 200, "{\"webVersion\":\"11.1.0\",\"iServerVersion\":\"11.1.0\"}");
            var (service, _) = Services(Settings(srv, "ann@x.org", "pw1"));
            var envs = new EnvHarness(service);
            await envs.Service.GetEnvironments(); // signed in: the cloud's list (empty yet) loads in the background
            // Waits for the background first listing so that the refresh below makes the second
            // GET and sees Env7.
            await Poll.Until(() => gets == 1);
            ChangeEnvironmentMessage added = null;
            envs.Messenger.Register<ChangeEnvironmentMessage>(this, m => added = m);

            await envs.Service.RefreshCloudEnvironments();

            var get = srv.Requests.Last(r => r.Method == "GET");
            // The refresh asks for active environments sorted by name, and sends the session token
            // and an appKey as headers.
            Assert.Equal("/api/environments?sortBy=Name&onlyActiveEnvironments=true", get.PathAndQuery);
            Assert.Equal("tok1", get.Headers["token"]);
            Assert.Equal("0", get.Headers["appKey"]);
            Assert.Equal(EnvironmentAction.Add, added.ChangeType);
            var cloudEnv = (CloudEnvironment)Assert.Single(added.WorkstationEnvironments.Values);
            Assert.Equal(CloudEnvironmentState.Running, cloudEnv.EnvironmentState);

            // ObjectsBrowsingViewModel hands this DTO to the connection window as a new REST environment (adding and connecting follow);
            // Mono can't load that view model (its fields hold WPF types), so the test stops at the DTO.
            Assert.Equal("Env7", cloudEnv.EnvironmentDTO.EnvironmentName);
            Assert.Equal(AuthenticationMode.Standard, cloudEnv.EnvironmentDTO.AuthenticationMode);
            Assert.Equal(34960, cloudEnv.EnvironmentDTO.Port);
            // The environment's dossier server URL is this LocalServer, so the status request
            // reaches the /api/status route registered above.
            var status = await RestSession.Service().GetServerApiStatus(cloudEnv.EnvironmentDTO.DossierServerURL);
            Assert.Equal("11.1.0", status.WebVersion);
        }

        [Fact]
        public async Task StartStopRestartTerminatePostTheEnvironmentIdAndUpdateItsState()
        {
            using var srv = new LocalServer();
            srv.On("POST /sso/LoginUser", 200, LoginOk).On("GET /api/environments", 200, EnvList.Replace("{url}", srv.BaseUrl));
            // One route per action, each replying with the state the environment moves into.
            foreach (var (action, state) in new[] { ("start", "Starting"), ("stop", "Stopping"), ("restart", "Rebooting"), ("terminate", "Terminating") })
                srv.On("POST /api/environments/" + action, 200, "{\"success\":true,\"data\":{\"environmentId\":7,\"environmentState\":\"" + state + "\"}}");
            var (service, _) = Services(Settings(srv, "ann@x.org", "pw1"));
            var envs = new EnvHarness(service);
            ChangeEnvironmentMessage changed = null;
            envs.Messenger.Register<ChangeEnvironmentMessage>(this, m => changed = m);
            await envs.Service.GetEnvironments(); // signed in: the cloud's environments arrive in the background
            // The environment is known only once the background listing has sent its Add.
            await Poll.Until(() => changed != null);
            var env7 = (CloudEnvironment)Assert.Single(changed.WorkstationEnvironments.Values);

            foreach (var (action, state) in new[] { (CloudEnvironmentAction.Start, CloudEnvironmentState.Starting), (CloudEnvironmentAction.Stop, CloudEnvironmentState.Stopping),
                                                    (CloudEnvironmentAction.Restart, CloudEnvironmentState.Rebooting), (CloudEnvironmentAction.Terminate, CloudEnvironmentState.Terminating) })
            {
                // Each action posts, sends an Update, and leaves the stored environment, read back
                // by id "7", in the reply's state.
                Assert.True(await envs.Service.ManageCloudEnvironmentStatus(env7, action));
                Assert.Equal(EnvironmentAction.Update, changed.ChangeType);
                Assert.Equal(state, ((CloudEnvironment)await envs.Service.GetEnvironment("7")).EnvironmentState);
            }

            var posts = srv.Requests.Where(r => r.Method == "POST" && r.PathAndQuery.StartsWith("/api/")).ToList();
            Assert.Equal(new[] { "/api/environments/start", "/api/environments/stop", "/api/environments/restart", "/api/environments/terminate" }, posts.Select(r => r.PathAndQuery));
            // Each post's body is a JSON array holding the environment id.
            Assert.All(posts, r => Assert.Equal("[7]", r.Body));
            Assert.All(posts, r => Assert.Equal("tok1", r.Headers["token"]));
        }

        [Fact]
        public void NewCloudEnvironmentOpensTheCloudSiteFromTheSettings()
        {
            // Nothing listens at this address; the test checks only the message sent to open a
            // browser window.
            var cloud = new CloudManagementSettingsDTO { ServerURL = "http://127.0.0.1:9/" };
            var messenger = new Messenger();
            CreateBrowserWindowMessage opened = null;
            messenger.Register<CreateBrowserWindowMessage>(this, m => opened = m);

            // As ObjectsBrowsingViewModel.CreateNewCloudEnvironment, after the user confirms (the box is WPF).
            Assert.True(new OpenInternalWebBrowserService(messenger, RestSession.PlaceholderTexts().Object).OpenWebBrowser(cloud.ServerURL));

            Assert.Equal(new System.Uri("http://127.0.0.1:9/"), opened.AddressToOpen);
        }

        // ---- faults ----

        [Fact]
        public async Task WrongPasswordThrowsLoginFailureAndLeavesTheSettings()
        {
            using var srv = new LocalServer();
            // A nonzero ResponseCode, whose ResponseBody becomes the exception message.
            srv.On("POST /sso/LoginUser", 200, "{\"ResponseCode\":100,\"ResponseBody\":\"bad password\"}");
            // The settings start with an older email, so the test can show that a failed sign-in
            // keeps it.
            var cloud = Settings(srv, "old@x.org");
            var (service, settings) = Services(cloud);

            var ex = await Assert.ThrowsAsync<WorkstationWebException>(() => service.SignIn("ann@x.org", "pw".ToSecureString().Encrypt()));

            Assert.Equal(RestIServerErrorCode.LOGIN_FAILURE, ex.Code);
            Assert.Equal("bad password", ex.Message);
            Assert.Equal("old@x.org", cloud.Email);
            settings.Verify(s => s.Save(), Times.Never);
        }

        [Theory]
        [InlineData(401, "{}")]
        [InlineData(500, "{\"success\":false,\"error\":{\"errorCode\":-2147209051,\"errorMessage\":\"not logged in\"}}")]
        public async Task ExpiredSessionSignsInAgainAndRetries(int firstStatus, string firstBody)
        {
            // Both cases count as an expired session: a 401, and a 500 carrying that error code.
            using var srv = new LocalServer();
            int logins = 0, gets = 0;
            // Each login returns a new token, tok1 then tok2, so the retry can be told apart.
            srv.On("POST /sso/LoginUser", r => new LocalServer.Reply { Body = "{\"ResponseCode\":0,\"ResponseBody\":\"tok" + ++logins + "\"}" });
            srv.On("GET /api/environments", r => ++gets == 1
                ? new LocalServer.Reply { Status = firstStatus, Body = firstBody }
                : new LocalServer.Reply { Body = "{\"success\":true,\"data\":{\"environmentList\":[]}}" });
            var (service, _) = Services(Settings(srv, "ann@x.org", "pw1"));

            Assert.Empty(await service.GetEnvironments());

            // Two logins: one before the first GET and one after it fails; the retried GET carries
            // tok2.
            Assert.Equal(2, logins);
            Assert.Equal("tok2", srv.Requests.Last().Headers["token"]);
        }

        [Fact]
        public async Task EachSignedInUserIsSentWithItsOwnSessionToken()
        {
            using var srv = new LocalServer();
            // The reply's token depends on which email is in the login body.
            srv.On("POST /sso/LoginUser", r => new LocalServer.Reply { Body = "{\"ResponseCode\":0,\"ResponseBody\":\"" + (r.Body.Contains("ann@x.org") ? "tokA" : "tokB") + "\"}" })
               .On("GET /api/environments", 200, NoEnvs);
            // Both users' services share this rest service, while their settings differ.
            var rest = new CloudRestService(new HttpClient());
            CloudManagerServices For(string email)
            {
                var settings = new Mock<ISettings>();
                settings.Setup(s => s.CloudManager).Returns(Settings(srv, email, "pw1"));
                return new CloudManagerServices(rest, settings.Object);
            }
            var (ann, bob) = (For("ann@x.org"), For("bob@x.org"));

            await ann.GetEnvironments();
            await bob.GetEnvironments();
            await ann.GetEnvironments(); // ann's token is cached: she does not sign in again

            // Each GET carries its own user's token, and the third one reuses the token already
            // obtained.
            Assert.Equal(new[] { "tokA", "tokB", "tokA" }, srv.Requests.Where(r => r.Method == "GET").Select(r => r.Headers["token"]));
        }

        [Fact]
        public async Task CloudErrorResponseThrowsItsMessage()
        {
            using var srv = new LocalServer();
            srv.On("POST /sso/LoginUser", 200, LoginOk);
            // An error reply with a 400 status and success false.
            srv.On("POST /api/environments/stop", 400, "{\"success\":false,\"error\":{\"errorCode\":0,\"errorMessage\":\"cannot stop\"}}");
            var (service, _) = Services(Settings(srv, "ann@x.org", "pw1"));

            var ex = await Assert.ThrowsAsync<WorkstationWebException>(() => service.StopEnvironments(new List<CloudEnvironmentDTO> { new CloudEnvironmentDTO { Id = 7 } }));

            Assert.Equal("cannot stop", ex.Message);
            // This error is thrown without a second attempt: the stop is posted once.
            Assert.Single(srv.Requests, r => r.PathAndQuery == "/api/environments/stop");
        }

        [Fact]
        public async Task ResetPasswordReportsAnUnknownEmailAndRejectsAMalformedOne()
        {
            using var srv = new LocalServer();
            srv.On("POST /sso/ResetPassword", 200, "{\"IsAvailable\":false,\"ReturnInformation\":\"unknown email\"}");
            var (service, _) = Services(Settings(srv));

            var response = await service.SendResetPasswordEmail("nobody@x.org");
            Assert.False(response.IsSuccess);
            Assert.Equal("unknown email", response.Message);

            // A malformed address throws before any request, so only the earlier request is
            // recorded.
            await Assert.ThrowsAsync<System.ArgumentException>(() => service.SendResetPasswordEmail("not-an-email"));
            Assert.Single(srv.Requests);
        }

        [Theory]
        [InlineData("", "pw", false)]
        [InlineData("ann@x", "", false)]
        [InlineData("ann.x.org", "pw", false)]
        [InlineData("ann@x.org", "pw", true)]
        public void SignInNeedsAnEmailAndAPassword(string email, string password, bool valid)
        {
            // The other dependencies are null; in these cases CanExecute follows the validator's
            // check of email and password.
            var signIn = new SecurityCloudSignInViewModel(new SecurityCloudSignInViewModelValidator(), new Messenger(), null, null, null);
            signIn.Email = email;
            signIn.EncryptedPassword = password;

            // The cases show that an empty email, an empty password, or an email without "@"
            // leaves the command disabled.
            Assert.Equal(valid, signIn.SignInCommand.CanExecute(null));
        }
    }
}
