/*
 * Covers the successful maintenance-mode paths. A Consul login succeeds when the server takes the
 * credentials. The topology is listed from the admin registration paths and one service is started
 * over SSH. Service certificates are listed and one is downloaded, and the licence analytics URL
 * is built. Each test stubs the paths it needs on its own RestSession server and reads the
 * recorded requests back to check what the services sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Tests.Support;
using Workstation.Utils.Secure;
using Xunit;

namespace Workstation.Tests.Maintenance
{
    /// <summary>ConsulService/ConsulActionsService on the admin registration paths, certificates and the licence analytics URL.</summary>
    public class MaintenanceJobTests : IDisposable
    {
        /// <summary>
        /// The login probe path asks for a node that should not exist, so the answer shows whether
        /// the credentials passed, not whether the node is there.
        /// </summary>
        private const string TestNodePath = "GET /Library/api/admin/registrations/nodes/ANotExistingRegisteredNodeWeDonotCareInWinWorkstation";
        private readonly RestSession _f = new RestSession("Library/");
        private readonly ConsulService _consul = new ConsulService(new ClientFactory());
        /// <summary>
        /// With user "admin" and password "pa55", the Basic header checked below is "Basic " plus
        /// the Base64 of the ASCII text "admin:pa55".
        /// </summary>
        private readonly ConsulProjectDTO _project = new ConsulProjectDTO { Id = "cp1", UserName = "admin", EncryptedPassword = "pa55".ToSecureString().Encrypt() };

        public void Dispose() => _f.Dispose();

        [Fact]
        public async Task ConsulLoginPassesWhenTheServerTakesTheCredentials()
        {
            // A 404 "Node not found" means the server accepted the credentials and simply has no
            // such node, so the login counts as a success.
            _f.Server.On(TestNodePath, 404, "{\"code\":\"ERR004\",\"message\":\"Node not found\"}");

            var result = await _consul.TestConnection(_f.Env, _project);

            Assert.True(result.IsSuccess);
            var auth = _f.Server.Requests.Single().Headers["Authorization"];
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:pa55")), auth);
        }

        [Fact]
        public async Task TopologyInMaintenanceModeListsNodesAndStartsAService()
        {
            // The environment is put into maintenance mode before any topology call is made.
            _f.Env.Status = ConnectionStatus.MaintenanceMode;
            // The node has serviceControl true, checked below as CanBeControlled. The service has
            // start and stop tags with empty values, yet Start is still expected among its
            // actions.
            _f.Server.On("GET /Library/api/admin/registrations/nodes", 200,
                "[{\"node\":{\"node\":\"n1\",\"address\":\"10.1.2.3\",\"serviceControl\":true}," +
                "\"services\":[{\"id\":\"svc-1\",\"service\":\"Intelligence\",\"tags\":{\"typeId\":3,\"start\":\"\",\"stop\":\"\"},\"port\":34952}]}]");
            // An empty JSON object is enough for the start request to report success.
            _f.Server.On("POST /Library/api/admin/registrations/services/control", 200, "{}");
            var actions = new ConsulActionsService(_consul, _f.Rest);

            var nodes = await actions.GetTopologyNodes(_f.Env, _project);
            // The DTO is wrapped in domain objects, from environment to project to node, so the
            // start call gets a ConsulTopologyService built the same way as in the program.
            var node = new ConsulTopologyNode(new ConsulProject(new RestEnvironment(_f.Env)), nodes.Single());
            var service = (ConsulTopologyService)node.Children.Single();
            // The SSH login and password travel with the start request; the password is given as a
            // SecureString.
            var status = await actions.StartTopologyService(_f.Env, _project, service,
                new ConsulSSHDTO { LoginName = "root", Password = "ssh-pw".ToSecureString() });

            Assert.True(nodes.Single().CanBeControlled);
            Assert.Contains(ServiceAction.Start, service.TopologyServiceDTO.Tags.Actions);
            Assert.Equal(RestStatus.Success, status.Status);
            // The body combines both sources: name and id come from the service, the address from
            // its node, login and password from the SSH DTO, and the action is "start".
            var body = JToken.Parse(_f.Last("POST").Body);
            Assert.Equal("Intelligence", (string)body["name"]);
            Assert.Equal("svc-1", (string)body["id"]);
            Assert.Equal("start", (string)body["action"]);
            Assert.Equal("10.1.2.3", (string)body["address"]);
            Assert.Equal("root", (string)body["login"]);
            Assert.Equal("ssh-pw", (string)body["password"]);
        }

        [Fact]
        public async Task ServiceCertificatesAndOneCertificateDownload()
        {
            // One service S1 with one certificate C1; "node" maps to NodeName, and notValidAfter
            // becomes ExpiryDate, so its Year is 2030.
            _f.Server.On("GET /Library/api/serviceCertificates", 200,
                "{\"services\":[{\"id\":\"S1\",\"serviceName\":\"Library\",\"node\":\"n1\",\"ipPort\":443,\"serviceTypeId\":5," +
                "\"certificates\":[{\"id\":\"C1\",\"subjectName\":\"CN=lib\",\"issuerName\":\"CN=ca\",\"notValidAfter\":\"2030-01-01T00:00:00Z\"}]}]}");
            // The download path is built from both ids, service S1 then certificate C1.
            _f.Server.On("GET /Library/api/serviceCertificates/S1/certs/C1/binary", 200, "-----BEGIN CERTIFICATE-----\nMIIB\n-----END CERTIFICATE-----");
            var lookups = _f.Lookups;

            var services = await lookups.GetServiceCertificates(_f.Env);
            var cert = services.Single().Certificates.Single();
            // The service id comes from the listing just read, so the download path matches the
            // stub above.
            var pem = await lookups.GetCertificateBinaryOfServiceById(_f.Env, new TopologyServiceDTO { CertificateServiceDTOID = services.Single().Id }, cert);

            Assert.Equal("n1", services.Single().NodeName);
            Assert.Equal("CN=lib", cert.SubjectName);
            Assert.Equal(2030, cert.ExpiryDate.Year);
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", pem);
        }

        [Fact]
        public void LicenceAnalyticsUrlPointsAtTheLicenceDossierOnTheServer()
        {
            // The URL is built from the environment's server URL, so its authority must match the
            // stub server's.
            var url = new Uri(PlatformAnalyticsHelper.GetLicenseAnalyticsUrl(_f.Env.DossierServerURL, "PA-PROJECT"));

            Assert.Equal(new Uri(_f.Server.BaseUrl).Authority, url.Authority);
            Assert.Equal("/Assets/Embedded/ProjectAnalytics.html", url.AbsolutePath);
            Assert.Contains("ObjectId=6809FF8311E883B2292A0080EF15D12F", url.Query);
            Assert.Contains("ProjectId=PA-PROJECT", url.Query);
            // The raw query holds ui.toc in escaped form, so it is unescaped before the check.
            Assert.Contains("ui.toc", Uri.UnescapeDataString(url.Query));
        }
    }
}
