/*
 * Covers the failure and guard branches of the maintenance-mode services. It tests a Consul login
 * against a server that refuses the credentials and against a port where nothing listens, and a
 * topology metadata read that must go through the REST session only. It also tests a certificate
 * download missing an id, a blank analytics project, and the login validator's empty-name rule.
 * xUnit builds a new instance per test, so each test gets its own RestSession stub server and
 * Dispose closes it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Tests.Support;
using Workstation.Utils.Secure;
using Workstation.ViewModel.MainMenu;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Validators;
using Xunit;

namespace Workstation.Tests.Maintenance
{
    /// <summary>The branches and error paths the maintenance-mode jobs rest on.</summary>
    [Collection("Static Constants")]
    public class MaintenanceFaultTests : IDisposable
    {
        private readonly RestSession _f = new RestSession("Library/");
        /// <summary>
        /// The project's credentials are used for both logins below; only the server answer
        /// differs.
        /// </summary>
        private readonly ConsulProjectDTO _project = new ConsulProjectDTO { Id = "cp1", UserName = "admin", EncryptedPassword = "wrong".ToSecureString().Encrypt() };

        public void Dispose() => _f.Dispose();

        [Fact]
        public async Task ConsulLoginFailsOnRefusedCredentialsAndOnAServerThatIsDown()
        {
            // The login probe asks for a node name that should not exist; a 401 here means the
            // credentials were refused, and its message must surface as ExceptionMessage.
            _f.Server.On("GET /Library/api/admin/registrations/nodes/ANotExistingRegisteredNodeWeDonotCareInWinWorkstation", 401,
                "{\"code\":\"ERR003\",\"message\":\"Invalid credentials\"}");
            var consul = new ConsulService(new ClientFactory());
            // Binding to port 0 lets the system pick a free port; stopping the listener right away
            // leaves a port that was free a moment ago with nothing listening, so the connection
            // is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var refused = await consul.TestConnection(_f.Env, _project);
            // This must come back as RestServerNotAvailable rather than a credential failure.
            var down = await consul.TestConnection(new EnvironmentDTO { Id = 8, DossierServerURL = $"http://127.0.0.1:{closedPort}/Library/" }, _project);

            Assert.False(refused.IsSuccess);
            Assert.Equal("Invalid credentials", refused.ExceptionMessage);
            Assert.Equal(ConnectionTestResultValue.RestServerNotAvailable, down.Status);
        }

        [Fact]
        public async Task ConnectedEnvironmentReadsTheTopologyThroughItsRestSession()
        {
            // The group lists two children, a service of typeId 3 and a group of typeId 9; the
            // assertion below expects only [3], so group entries are left out of Children.
            _f.Server.On("GET /Library/api/registrations/services/metadata", 200,
                "{\"serviceTypes\":[{\"typeId\":3,\"type\":\"Intelligence\",\"displayName\":\"IS\"}],\"serviceGroups\":[{\"groupId\":1,\"name\":\"Core\",\"children\":[{\"type\":\"service\",\"typeId\":3},{\"type\":\"group\",\"typeId\":9}]}]}");
            // A strict mock throws on any call, so the read must not touch the Consul service at
            // all.
            var consul = new Mock<IConsulService>(MockBehavior.Strict);

            var metadata = await new ConsulActionsService(consul.Object, _f.Rest).GetTopologyServicesMetadata(_f.Env, _project);

            Assert.Equal("IS", metadata.ServiceTypes.Single().DisplayName);
            Assert.Equal(new[] { 3 }, metadata.ServiceGroups.Single().Children);
            // Exactly one request went out, and it carried the session's auth token header.
            Assert.Equal("token-1", _f.Server.Requests.Single().Headers["X-EVRELOR-AuthToken"]);
        }

        [Fact]
        public async Task CertificateDownloadNeedsBothIdsAndSendsNothingWithout()
        {
            var lookups = _f.Lookups;

            // The service id "S1" is set but the certificate has no id, so an
            // ArgumentNullException is expected.
            await Assert.ThrowsAsync<ArgumentNullException>(() => lookups.GetCertificateBinaryOfServiceById(_f.Env,
                new TopologyServiceDTO { CertificateServiceDTOID = "S1" }, new CertificateDTO()));
            // No request reached the server, so the check happens before any HTTP call.
            Assert.Empty(_f.Server.Requests);
        }

        [Fact]
        public void LicenceAnalyticsUrlIsEmptyWithoutAnAnalyticsProject()
        {
            // A whitespace-only project id gives an empty URL, not one with a blank ProjectId.
            Assert.Equal(string.Empty, PlatformAnalyticsHelper.GetLicenseAnalyticsUrl(_f.Env.DossierServerURL, " "));
        }

        [Fact]
        public void ConsulLoginValidatorRefusesAnEmptyUserName()
        {
            // This static is read by any test that uses localized constants. The class belongs to
            // an xUnit collection, whose classes never run in parallel, so the value stays as set
            // while this test runs.
            Workstation.Utils.Constants.LocalizedConstantsService = _f.Texts.Object;
            var resources = new Mock<Workstation.i18N.ILocalizedResources>();
            resources.SetupGet(r => r.Resources).Returns(new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(
                new System.Collections.Generic.Dictionary<string, string> { ["USER_NAME_INVALID_MESSAGE"] = "user name needed" }));
            _f.Texts.SetupGet(t => t.LocalizedConstantResources).Returns(resources.Object);
            var validator = new ConsulLoginViewModelValidator();
            // This test sets no user name on the view model, so validation must report the
            // localized invalid-name message.
            var vm = new ConsulLoginDialogViewModel(validator, new Messenger(), new Mock<IEnvironmentService>().Object, _f.Texts.Object);

            Assert.Contains(validator.Validate(vm).Errors, e => e.ErrorMessage == "user name needed");
        }
    }
}
