/*
 * Runs environment jobs through the program's own services and view models: adding, connecting,
 * trusted and expired-password logins, disconnecting, editing, removing, connection files, mobile
 * links, the analytics configuration, diagnostics and the Office manifest. Most tests start a
 * LocalServer through Server(), add routes for their job, and then judge the job by the paths,
 * headers and bodies the server recorded. EnvHarness supplies an EnvironmentService whose database
 * and settings are mocks, so saves and deletions are checked by verifying the database mock.
 * PropertiesWindow builds the properties view model without its WPF-bound steps so that its
 * connection-file and mobile-link commands can run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.Rest.Authentication;
using Workstation.Model.Utils;
using Workstation.Model.Utils.ManifestTemplate;
using Workstation.Tests.Support;
using static Workstation.Tests.Support.Poll;
using Workstation.Utils;
using Workstation.Utils.Secure;
using Workstation.View.Services;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Validators;
using Xunit;

namespace Workstation.Tests.Environments
{
    /// <summary>Each environment job through the program's own services against a REST server on 127.0.0.1.</summary>
    public class EnvironmentJobsTests
    {
        /// <summary>
        /// Holds the routes every session needs; a test that needs a different login answer
        /// registers the login route again, as the expired-password test does.
        /// </summary>
        private static LocalServer Server()
        {
            var srv = new LocalServer();
            // The login answers 204 with the token only in a header, and later assertions expect
            // tok1 on the requests that follow it.
            srv.On("POST /api/auth/login", r => new LocalServer.Reply { Status = 204, Headers = { ["X-EVRELOR-AuthToken"] = "tok1" } });
            srv.On("POST /logout", 204, "");
            // GetApiStatus reads the server version from iServerVersion, which the connect test
            // expects back as 11.3.0.1.
            srv.On("GET /api/status", 200, "{\"webVersion\":\"11.3.0\",\"iServerVersion\":\"11.3.0.1\"}");
            return srv;
        }

        [Fact]
        public async Task AddEnvironment_TypedUrlReadsModes_SessionIsTested_EnvironmentIsSavedAndRecent()
        {
            using var srv = Server();
            // After this answer the view model is expected to settle on Standard, which is what
            // the wait below looks for.
            srv.On("GET /api/config/authModes", 200, "{\"modes\":[1]}");
            var h = new EnvHarness();
            var vm = new ConnectionViewModel(h.Service, h.Messenger, h.Rest, new ConnectionViewModelValidator(h.Service, RestSession.PlaceholderTexts().Object), RestSession.PlaceholderTexts().Object);

            // Setting the URL starts the mode lookup without awaiting it, hence the poll on
            // AuthenticationMode.
            vm.ServerUrl = srv.BaseUrl;
            await Until(() => vm.AuthenticationMode == AuthenticationMode.Standard);
            var env = vm.EnvironmentDto;
            // The name and credentials go on the DTO the view model built from the typed URL.
            env.EnvironmentName = "Prod"; env.UserName = "alice"; env.EncryptedPassword = "pw".ToSecureString().Encrypt();
            // The test logs in and reads the status on the live server, and its tokens come from
            // the login reply's header.
            var test = await h.Rest.TestEnvironmentSettings(env);
            // The save goes to the mocked database and also adds the environment to the recent
            // list.
            await h.Service.SaveEnvironmentSettings(env);

            Assert.Contains(srv.Requests, r => r.PathAndQuery == "/api/status");
            Assert.Equal(ConnectionTestResultValue.AllTestPassed, test.Status);
            Assert.Equal("tok1", test.Tokens.AuthenticationToken);
            // 7 is the id the harness's upsert mock gives a record whose id is not positive, and
            // the save writes it back onto the DTO.
            Assert.Equal(7, env.Id);
            // The stored record keeps the URL but drops the user name, while the DTO in hand still
            // has it, as the last assertion shows.
            h.Db.Verify(d => d.UpsertEnvironmentDTO(It.Is<EnvironmentDTO>(e => e.DossierServerURL == srv.BaseUrl && e.UserName == null)));
            var recent = h.Recent.Single();
            Assert.Equal("Prod", recent.EnvironmentName);
            Assert.Null(recent.UserName); // remember-me is off: the recent list keeps no credentials either
            Assert.Null(recent.EncryptedPassword);
            Assert.Equal("alice", env.UserName);
        }

        [Fact]
        public async Task Connect_ReadsProjectsPrivilegesUserAndConfiguration_WithTheSessionToken()
        {
            using var srv = Server();
            srv.On("GET /api/projects", 200, "[{\"id\":\"P1\",\"name\":\"Tutorial\"}]");
            srv.On("GET /api/sessions/privileges", 200, "{\"privileges\":[{\"id\":\"1\",\"name\":\"Use Workstation\"}]}");
            srv.On("GET /api/sessions/user", 200, "{\"id\":\"U1\",\"fullName\":\"Alice\"}");
            srv.On("GET /api/configurations/repository", 200, "{\"id\":\"M1\"}");
            // This test uses a bare RestService without the harness; it has no database or view
            // model.
            var rest = RestSession.Service();
            var env = RestSession.EnvironmentAt(srv.BaseUrl);
            var lookups = new RestAPIDataServiceLookups(rest);

            var test = await rest.TestEnvironmentSettings(env);
            // Stores the test's tokens for the environment by hand, as connecting would; the last
            // assertion expects every GET the server saw to carry tok1.
            rest.SetSessionTokens(env, test.Tokens);
            var projects = await lookups.GetProjects(env);
            var user = await lookups.GetSessionUser(env);
            var status = await lookups.GetApiStatus(env);
            // The privileges and the configuration come from other service classes, built over the
            // same RestService and so sharing its session.
            var privileges = await new RestAPIUserGroupServiceLookups(rest, RestSession.PlaceholderTexts().Object).GetCurrentUserPrivileges(env);
            var config = await new RestAPIDataServiceActions(rest, RestSession.PlaceholderTexts().Object).GetEnvironmentConfiguration(env);

            Assert.Equal("P1", projects.Single().Id);
            Assert.Equal("U1", user.Id);
            // All four parts of iServerVersion become the version, not the three of webVersion.
            Assert.Equal(new Version(11, 3, 0, 1), status.ServerVersion);
            Assert.Single(privileges);
            Assert.Equal("M1", config.MetaDataId);
            var login = srv.Requests.Single(r => r.PathAndQuery == "/api/auth/login");
            // The login sends the environment's user name and password as form fields.
            Assert.Contains("username=alice", login.Body);
            Assert.Contains("password=pw", login.Body);
            Assert.All(srv.Requests.Where(r => r.Method == "GET"), r => Assert.Equal("tok1", r.Headers["X-EVRELOR-AuthToken"]));
        }

        [Fact]
        public async Task TrustedLogin_TakesTheBrowserSessionCookie_ThenLogsInWithIt()
        {
            using var srv = Server();
            var messenger = new Messenger();
            var rest = RestSession.Service(messenger: messenger);
            // In trusted mode the login needs a session taken from the browser first.
            var env = RestSession.EnvironmentAt(srv.BaseUrl, AuthenticationMode.Trusted);
            var cookies = new Mock<CefSharp.ICookieManager>();
            // The cookie manager mock yields one session cookie for the server's host.
            cookies.Setup(c => c.VisitAllCookiesAsync()).ReturnsAsync(new System.Collections.Generic.List<CefSharp.Cookie>
                { new CefSharp.Cookie { Name = "iSession", Value = "browser-token", Path = "/", Domain = "127.0.0.1" } });
            var context = new Mock<CefSharp.IRequestContextHandler>();
            context.Setup(c => c.GetCookieManager()).Returns(cookies.Object);
            // Plays the login window: when the page is done, the window hands back what the handler reads from the browser.
            messenger.Register<CreateBrowserBasedAuthDialogMessage>(this, async m => m.Execute(await RestCredentialsRequestHandler.GetTokens(context.Object)));

            // The test sends the browser auth dialog message, the handler registered above answers
            // it with the cookie's tokens, and the login follows.
            var test = await rest.TestEnvironmentSettings(env);

            Assert.Equal(ConnectionTestResultValue.AllTestPassed, test.Status);
            Assert.Equal("tok1", test.Tokens.AuthenticationToken);
            var login = srv.Requests.Single(r => r.PathAndQuery == "/api/auth/login");
            // The browser's value goes out both as the token header and as a cookie, while tok1,
            // the login reply's token, is what the test returns.
            Assert.Equal("browser-token", login.Headers["X-EVRELOR-AuthToken"]);
            Assert.Contains("iSession=browser-token", login.Headers["Cookie"]);
            Assert.Contains("loginMode=64", login.Body);
        }

        [Fact]
        public async Task ExpiredPassword_IsReported_ThenTheNewPasswordIsSentWithTheLogin()
        {
            using var srv = Server();
            // Replaces the default login: it succeeds with tok2 only when the body carries a new
            // password, and otherwise answers 401 with an error code.
            srv.On("POST /api/auth/login", r => r.Body.Contains("newPassword")
                ? new LocalServer.Reply { Status = 204, Headers = { ["X-EVRELOR-AuthToken"] = "tok2" } }
                : new LocalServer.Reply { Status = 401, Body = "{\"code\":\"ERR003\",\"message\":\"expired\",\"iServerCode\":-2147216960}" });
            var rest = RestSession.Service();
            var env = RestSession.EnvironmentAt(srv.BaseUrl);

            // The 401 answer is reported as a status rather than thrown, so the caller can ask for
            // a new password.
            var first = await rest.TestEnvironmentSettings(env);
            // The second test passes the new password, encrypted as the dialog would hand it over.
            var second = await rest.TestEnvironmentSettings(env, "n3w".ToSecureString().Encrypt());

            Assert.Equal(ConnectionTestResultValue.NewPasswordRequiredToConnect, first.Status);
            Assert.Equal(ConnectionTestResultValue.AllTestPassed, second.Status);
            // Last picks the second login, the one that carries the new password.
            var login = srv.Requests.Last(r => r.PathAndQuery == "/api/auth/login").Body;
            Assert.Contains("newPassword=n3w", login);
            Assert.Contains("changePassword=true", login);
        }

        [Fact]
        public async Task Disconnect_MarksDisconnected_AndLogsTheSessionOut()
        {
            using var srv = Server();
            var h = new EnvHarness();
            var env = RestSession.EnvironmentAt(srv.BaseUrl);
            // Logs in and stores the tokens by hand, so the logout has a session token to send.
            h.Rest.SetSessionTokens(env, (await h.Rest.TestEnvironmentSettings(env)).Tokens);

            Assert.True(await h.Service.DisconnectFromEnvironment(env));

            Assert.Equal(ConnectionStatus.Disconnected, env.Status);
            // The logout is polled for, since it may reach the server after
            // DisconnectFromEnvironment returns, whereas the status is already Disconnected.
            await Until(() => srv.Requests.Any(r => r.Method == "POST" && r.PathAndQuery == "/logout"));
            // The logout carries the session token stored above.
            Assert.Equal("tok1", srv.Requests.Single(r => r.PathAndQuery == "/logout").Headers["X-EVRELOR-AuthToken"]);
        }

        [Fact]
        public async Task EditEnvironment_LoadsItIntoTheDialog_AndSavesAnUpdate()
        {
            var h = new EnvHarness();
            ChangeEnvironmentMessage change = null;
            // Captures the change message the service announces on the harness's messenger.
            h.Messenger.Register<ChangeEnvironmentMessage>(this, m => change = m);
            // The URL is only stored; this test sends no requests.
            var saved = RestSession.EnvironmentAt("http://127.0.0.1:1/", id: 3);
            var vm = new ConnectionViewModel(h.Service, h.Messenger, h.Rest, new ConnectionViewModelValidator(h.Service, RestSession.PlaceholderTexts().Object), RestSession.PlaceholderTexts().Object);

            // Assigning an existing environment puts the view model in editing mode and loads its
            // URL.
            vm.Environment = new RestEnvironment(saved);
            vm.EnvironmentName = "Renamed";
            await h.Service.SaveEnvironmentSettings(vm.EnvironmentDto);

            Assert.True(vm.IsEditing);
            Assert.Equal(saved.DossierServerURL, vm.ServerUrl);
            // Id 3 reaches the upsert unchanged, so the record is updated instead of added, and
            // the message says Update.
            h.Db.Verify(d => d.UpsertEnvironmentDTO(It.Is<EnvironmentDTO>(e => e.Id == 3 && e.EnvironmentName == "Renamed")));
            Assert.Equal(EnvironmentAction.Update, change.ChangeType);
        }

        [Fact]
        public async Task RemoveEnvironment_DeletesItAndAnnouncesTheDeletion()
        {
            var h = new EnvHarness();
            ChangeEnvironmentMessage change = null;
            h.Messenger.Register<ChangeEnvironmentMessage>(this, m => change = m);
            var env = RestSession.EnvironmentAt("http://127.0.0.1:1/", id: 4);

            await h.Service.RemoveEnvironment(env);

            h.Db.Verify(d => d.DeleteEnvironment(env));
            Assert.Equal(EnvironmentAction.Delete, change.ChangeType);
            // The announced environment's UniqueId is the database id written as text.
            Assert.Equal("4", change.WorkstationEnvironments.Values.Single().UniqueId);
        }

        /// <summary>
        /// The environment properties window's view model, set up as Initialize does for an environment that is not connected:
        /// under Mono its constructor stops at the environment selector and Initialize at the source object (both WPF-typed),
        /// so the steps of Initialize that the connection file and the mobile links rest on are taken here.
        /// </summary>
        private static EnvironmentPropertiesViewModel PropertiesWindow(EnvironmentDTO env, IMessenger messenger, string tinyUrlApi = null)
        {
            // Nulls stand for services the connection-file and mobile-link steps never use.
            // HttpService is real because the shortening requests must reach the test server, and
            // the settings mock supplies the shortening API's URL.
            var vm = PartlyConstructed.New<EnvironmentPropertiesViewModel>(null, null, null, null, messenger, RestSession.PlaceholderTexts().Object, null, null, null,
                new HttpService(), null, Mock.Of<IPropertiesTabData>(), Mock.Of<ISettings>(s => s.TinyUrlApi == tinyUrlApi));
            // The property is not public, so reflection sets it.
            typeof(EnvironmentPropertiesViewModel).GetProperty("EnvironmentDTO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, env);
            vm.Name = env.EnvironmentName; // as the source object gives it
            // Mobile links are generated only when a shortening API is given, and the
            // connection-file test passes none.
            if (tinyUrlApi != null) typeof(EnvironmentPropertiesViewModel).GetMethod("GenerateMobileUrls", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            return vm;
        }

        [Fact] // also covers importing a connection file given at start
        public void ConnectionFile_KeepsOnlyNameUrlModeAndDates_AndReadsBack()
        {
            // LDAP mode and id 5 give the file a mode that is not the default to carry.
            var env = RestSession.EnvironmentAt("https://lib.example.test/", AuthenticationMode.LDAP, 5);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mstrc");
            var messenger = new Messenger();
            var vm = PropertiesWindow(env, messenger);
            messenger.Register<CreateSystemSaveFileDialogMessage>(this, m => m.Execute(new Uri(file))); // the save dialog's answer
            try
            {
                // The command writes the file at the URI the save dialog's handler returned.
                vm.GenerateConnectionFileCommand.Execute(null);
                var text = File.ReadAllText(file);
                // A fresh harness reads the file back, so nothing from this view model can leak
                // into the result.
                var read = new EnvHarness().Service.GetEnvironmentFromFile(new Uri(file));

                // The user name the environment carries must not reach the file.
                Assert.DoesNotContain("alice", text);
                // Sorting the names makes the check independent of the order the file writes them
                // in.
                Assert.Equal(new[] { "authenticationMode", "dateCreated", "dateModified", "dossierServerURL", "environmentName" },
                    JObject.Parse(text).Properties().Select(p => p.Name).OrderBy(n => n));
                Assert.Equal((env.EnvironmentName, env.DossierServerURL, AuthenticationMode.LDAP), (read.EnvironmentName, read.DossierServerURL, read.AuthenticationMode));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public async Task MobileLinks_AreShortenedThroughTheConfiguredService()
        {
            using var srv = new LocalServer();
            // The shortener returns the same text for any request; only the requests are checked.
            srv.On("GET /api-create.php", 200, "https://tiny.example.test/x");
            // The tail shared by both links; only the scheme in front differs.
            const string link = "://?url=https%3A%2F%2Flib.example.test%2Fapi%2Fconfig%2Fmobile%2Fdefault&append=true&name=test";

            // The {0} in the API template receives the escaped long link, one request per link.
            var vm = PropertiesWindow(RestSession.EnvironmentAt("https://lib.example.test/"), new Messenger(), srv.BaseUrl + "api-create.php?url={0}");
            // Two requests are awaited, one for each link.
            await Until(() => srv.Requests.Count == 2);

            // The selected URLs still hold the long links.
            Assert.Equal(("dossier" + link, "hypermobile" + link), (vm.SelectedMobileConfigurationUrl, vm.SelectedHyperMobileConfigUrl));
            // The short links come back through WorkstationDispatcher, which reads WPF's Application (Mono can't load it): the requests are checked,
            // each with the whole link as its one url parameter.
            Assert.Equal(new[] { "dossier" + link, "hypermobile" + link }.Select(l => "/api-create.php?url=" + Uri.EscapeDataString(l)), srv.Requests.Select(r => r.PathAndQuery).OrderBy(q => q));
        }

        [Fact]
        public async Task PlatformAnalyticsSource_IsPutAsJsonText_AndReadBack()
        {
            using var srv = Server();
            string stored = null;
            // The PUT and the GET share stored, so the read below returns exactly what was
            // written.
            srv.On("PUT /api/configurations/repository", r => { stored = r.Body; return new LocalServer.Reply { Status = 204 }; });
            srv.On("GET /api/configurations/repository", r => new LocalServer.Reply { Body = stored });
            var rest = RestSession.Service();
            var env = RestSession.EnvironmentAt(srv.BaseUrl);
            env.Status = ConnectionStatus.Connected;
            var actions = new RestAPIDataServiceActions(rest, RestSession.PlaceholderTexts().Object);

            // The analytics URL and project id are saved along with the metadata id.
            await actions.UpdateEnvironmentConfiguration(env, new EnvironmentConfigDTO { MetaDataId = "M1", PAConfigEnvironmentUrl = "https://pa.example.test/", PAConfigProjectId = "PA1" });
            var read = await actions.GetEnvironmentConfiguration(env);

            // platformAnalyticsEnvInfo is sent as a JSON string nested in the JSON, not as an
            // object, and the read must parse it back into the two fields.
            Assert.Equal(JTokenType.String, JObject.Parse(stored)["platformAnalyticsEnvInfo"].Type);
            Assert.Equal(("M1", "https://pa.example.test/", "PA1"), (read.MetaDataId, read.PAConfigEnvironmentUrl, read.PAConfigProjectId));
        }

        [Fact]
        public async Task SendDiagnostics_RunsTheDossier_AndUploadsEveryVisualization()
        {
            using var srv = Server();
            var dossier = Constants.REMOTE_DIAGNOSTICS_DOSSIER_ID;
            // Running the dossier yields instance I1, which the visualization routes below use.
            srv.On($"POST /api/documents/{dossier}/instances", 200, "{\"mid\":\"I1\"}");
            // One chapter with one page and two visualizations, so two visualization reads are
            // expected.
            srv.On($"GET /api/dossiers/{dossier}/definition", 200, "{\"chapters\":[{\"key\":\"C1\",\"pages\":[{\"key\":\"K1\",\"visualizations\":[{\"key\":\"V1\"},{\"key\":\"V2\"}]}]}]}");
            srv.On($"GET /api/dossiers/{dossier}/instances/I1/chapters/C1/visualizations/V1", 200, "{\"v\":1}");
            srv.On($"GET /api/dossiers/{dossier}/instances/I1/chapters/C1/visualizations/V2", 200, "{\"v\":2}");
            // The send endpoint answers with an upload URL on the same server, and the PUT to it
            // is captured below.
            srv.On("POST /senddossiers", 200, "{\"url\":\"" + srv.BaseUrl + "upload/once\"}");
            string uploaded = null;
            srv.On("PUT /upload/once", r => { uploaded = r.Body; return new LocalServer.Reply { Status = 204 }; });
            var rest = RestSession.Service();
            var settings = new Mock<ISettings>();
            settings.SetupGet(s => s.SendDiagnosticsUrl).Returns(srv.BaseUrl + "senddossiers");
            var env = RestSession.EnvironmentAt(srv.BaseUrl);
            var paEnv = new RestEnvironment(env);
            // The diagnostics requests need a Platform Analytics project under the environment,
            // whose id the last assertion expects in the project header.
            paEnv.AllChildren.Add(new RestProject(paEnv, new ProjectDTO { Id = "PA1", Name = "Platform Analytics", IsPlatformAnalytics = true }));
            var service = new SendDiagnosticsService(new LiveDossierService(rest), new RemoteDiagnosticsService(new ClientFactory()), RestSession.PlaceholderTexts().Object, settings.Object);

            await service.SendDiagnostics(paEnv);

            // Each visualization's JSON appears in the upload, in definition order, inside one
            // value array.
            Assert.Equal("{\"value\":[{\"v\":1},{\"v\":2}]}", uploaded);
            // The prefix matches both the documents and the dossiers requests.
            Assert.All(srv.Requests.Where(r => r.PathAndQuery.StartsWith("/api/d")), r => Assert.Equal("PA1", r.Headers["X-EVRELOR-ProjectID"]));
        }

        [Fact]
        public void OfficeManifest_PointsEveryResourceAtTheServer()
        {
            // IdTag carries its own element tags, and the assertion below expects only the inner
            // value in the manifest's Id element.
            var manifest = new CreateManifestFileTemplate { EnvironmentUrl = "https://lib.example.test/", IdTag = "<Id>0f7a</Id>" }
                .TransformText().RemoveExtraDoubleQuotes();

            var doc = System.Xml.Linq.XDocument.Parse(manifest);
            var ns = doc.Root.Name.Namespace;
            Assert.Equal("0f7a", doc.Root.Element(ns + "Id").Value);
            // The add-in's source location is the environment URL followed by the loader path.
            Assert.Equal("https://lib.example.test/static/loader-evrelor-office/index.html",
                doc.Root.Element(ns + "DefaultSettings").Element(ns + "SourceLocation").Attribute("DefaultValue").Value);
            // RemoveExtraDoubleQuotes must leave no doubled quotes in the output.
            Assert.DoesNotContain("\"\"", manifest);
        }
    }
}
