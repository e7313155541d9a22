/*
 * Tests the dossier editor's view model against a mocked component window. Opening live registers
 * replies for instance creation and instance reading. The test then calls Initialize,
 * SetDesktopEditor and UpdateBrowserStatus(false), and waits until the mocked editor's
 * ReloadWindow receives the instance JSON. After that, each test drives one feature and checks the
 * recorded requests or the editor calls. The features are: a new dossier from a dataset, pause
 * mode, a local file, PDF export, component callbacks, and inserting a dataset from the dialog or
 * by drop. All tests share one Messenger, so dialog messages sent by the view model can be caught.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Services.Local;
using Workstation.Tests.Support;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel;
using Workstation.ViewModel.Classes;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>The dossier editor's view model, the component being a mock.
    /// The editor's menus passed to the component have no test: DossierMenuItemViewModel builds them as MenuDataItems, which hold a WPF Visibility Mono cannot load.</summary>
    public class DossierEditorTests
    {
        /// <summary>
        /// A fresh set of mocks per test instance. CreateLiveDossierWindow always returns _editor.
        /// </summary>
        private readonly Mock<IOnetierSingleInstance> _onetier = new Mock<IOnetierSingleInstance>();
        private readonly Mock<IDossierEditor> _editor = new Mock<IDossierEditor>();
        /// <summary>
        /// Completed with the JSON from the first ReloadWindow call whose second argument is true.
        /// TrySetResult makes later reloads no-ops.
        /// </summary>
        private readonly TaskCompletionSource<string> _rendered = new TaskCompletionSource<string>();
        private readonly Messenger _messenger = new Messenger();

        public DossierEditorTests()
        {
            // Only calls with true complete the render; reloads with false are not recorded.
            _editor.Setup(e => e.ReloadWindow(It.IsAny<string>(), true)).Callback<string, bool>((d, j) => _rendered.TrySetResult(d));
            _onetier.Setup(o => o.CreateLiveDossierWindow(It.IsAny<IWorkstationDossierApi>(), It.IsAny<IDossierRestApi>(), It.IsAny<string>(), It.IsAny<DossierEditorStatus>()))
                .Returns(_editor.Object);
        }

        /// <summary>Opens dossier D1 live as the window service and the component do, and waits until it is rendered.</summary>
        private async Task<DossierEditorViewModel> OpenLive(RestSession srv, DossierEditorStatus status = DossierEditorStatus.Default)
        {
            // Instance I1 is created for D1, and its reply body is what the editor must render.
            srv.Server.On("POST /api/documents/D1/instances", 200, "{\"mid\":\"I1\"}");
            srv.Server.On("GET /api/dossiers/D1/instances/I1", 200, "{\"mid\":\"I1\",\"n\":\"Sales\"}");
            var vm = EditorViewModels.Dossier(srv, _onetier.Object, _messenger);
            var dossier = new RestDossier(srv.Project, new EVRELORObjectDTO { Id = "D1", Name = "Sales" });
            // Initialize must hand back the editor from CreateLiveDossierWindow. The true, null
            // and status arguments follow the live-opening path.
            Assert.Same(_editor.Object, vm.Initialize(dossier, null, new[] { srv.Environment }, true, null, status));
            vm.SetDesktopEditor(_editor.Object);
            vm.UpdateBrowserStatus(false);
            // TimeoutAfter turns a render that never arrives into a TimeoutException, so the test
            // cannot hang.
            Assert.Contains("\"n\":\"Sales\"", await _rendered.Task.TimeoutAfter());
            return vm;
        }

        [Fact]
        public async Task NewDossierFromADatasetIsCreatedOnTheServer()
        {
            using (var srv = new RestSession())
            {
                // The creation reply gives the new dossier's id (oid N1) and instance (mid I9).
                // Reading the instance then uses both.
                srv.Server.On("POST /api/dossiers/instances", 200, "{\"mid\":\"I9\",\"oid\":\"N1\"}");
                srv.Server.On("GET /api/dossiers/N1/instances/I9", 200, "{\"mid\":\"I9\",\"n\":\"New\"}");
                var dataset = new RestDataset(srv.Project, new EVRELORObjectDTO { Id = "DS1", Name = "Orders", Type = Model.ObjectType.ReportDefinition, Subtype = Model.ObjectSubtype.ReportCube });
                var vm = EditorViewModels.Dossier(srv, _onetier.Object);

                // A null dossier together with a dataset list means a new dossier is created from
                // those datasets.
                vm.Initialize(null, null, new[] { srv.Environment }, true, new[] { dataset });
                vm.SetDesktopEditor(_editor.Object);
                vm.UpdateBrowserStatus(false);

                Assert.Contains("\"n\":\"New\"", await _rendered.Task.TimeoutAfter());
                // The first request is the creation call. Its body must list the dataset by id and
                // name.
                var created = JObject.Parse(srv.Server.Requests.First().Body)["datasets"][0];
                Assert.Equal("DS1", (string)created["id"]);
                Assert.Equal("Orders", (string)created["name"]);
                // After creation, the edited object takes the server's new id.
                Assert.Equal("N1", vm.EditingDataObject.Id);
            }
        }

        [Fact]
        public async Task PauseModeDossierOpensLiveWithoutData()
        {
            using (var srv = new RestSession())
            {
                await OpenLive(srv, DossierEditorStatus.Paused);

                var requests = srv.Server.Requests.ToList();
                // Paused status sends {"pauseMode":true} when the instance is created, and the
                // request is scoped to project P1 by header.
                Assert.Equal("{\"pauseMode\":true}", requests[0].Body);
                Assert.Equal("P1", requests[0].Headers["X-EVRELOR-ProjectID"]);
                // The second request, reading the instance, then asks for no data.
                Assert.Contains("excludeData=true", requests[1].PathAndQuery);
            }
        }

        [Fact]
        public void LocalDossierFileNamedOnTheCommandLineOpensInTheEditor()
        {
            using (var srv = new RestSession())
            {
                // No file is written here; only the path is passed through the options.
                var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sales.evrelor");
                var options = StartupOptions.GetOptions(new[] { path });
                var vm = EditorViewModels.Dossier(srv, _onetier.Object);

                // The file location parsed from the command line becomes a local file in the local
                // project.
                vm.Initialize(new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), options.FileLocation), null, new[] { srv.Environment });

                // The view model is passed twice, once as each API the dashboard window needs. The
                // path must reach the window unchanged.
                _onetier.Verify(o => o.CreateDashboardWindow(vm, vm, false, It.IsAny<DossierEditorStatus>(), path));
                // The title is the file name without its .evrelor extension.
                Assert.Equal("sales", vm.Title);
            }
        }

        [Fact]
        public async Task ExportToPdfOfTheOpenInstance()
        {
            using (var srv = new RestSession())
            {
                var vm = await OpenLive(srv);
                // Registered after opening, because the PDF call uses instance I1, which exists
                // only once the dossier is open.
                srv.Server.On("POST /api/documents/D1/instances/I1/pdf", 200, "{\"data\":\"JVBERi0=\"}");

                var answer = await vm.GetPdfBinary(null, "{\"pageOption\":\"ALL\"}");

                Assert.True(answer.IsSuccess);
                Assert.Equal("JVBERi0=", answer.Response);
                // The PDF options string is sent on unchanged as the request body.
                Assert.Equal("{\"pageOption\":\"ALL\"}", srv.Server.Requests.Last().Body);
            }
        }

        [Fact]
        public async Task ComponentCallbacksAreAnsweredFromTheServer()
        {
            using (var srv = new RestSession())
            {
                var vm = await OpenLive(srv);
                srv.Server.On("GET /api/desktops/project/accessToken", 200, "{\"token\":\"t-42\"}");
                // The refresh itself answers 204 with an empty body.
                srv.Server.On("PUT /api/documents/D1/instances/I1/refresh", 204, "");

                var token = await vm.GetProjectAccessToken("P1");
                var refreshed = await vm.SendAsync("{}", "docRefresh");

                Assert.True(token.IsSuccess);
                Assert.Equal("t-42", (string)JObject.Parse(token.Response)["token"]);
                Assert.True(refreshed.IsSuccess);
                // The refresh answer still holds the instance data, because the instance is read
                // again after the PUT.
                Assert.Contains("\"n\":\"Sales\"", refreshed.Response);
                Assert.Contains(srv.Server.Requests, r => r.Method == "PUT" && r.PathAndQuery.EndsWith("/refresh"));
            }
        }

        /// <summary>
        /// The component's Insert > Existing dataset opens the insert dialog; the dataset picked there comes back
        /// through the dialog message as the window service hands it on, and a dropped one takes the same way in.
        /// </summary>
        [Fact]
        public async Task DatasetPickedInTheInsertDialogOrDroppedIsInsertedIntoTheLiveDossier()
        {
            using (var srv = new RestSession())
            {
                var vm = await OpenLive(srv);
                // Replaced later. The Setup callback captures the variable itself, so it completes
                // whichever source the variable holds at call time.
                var inserted = new TaskCompletionSource<Dictionary<string, int>>();
                _editor.Setup(e => e.InsertDossier(It.IsAny<Dictionary<string, int>>())).Callback<Dictionary<string, int>>(d => inserted.TrySetResult(d));
                var dataset = new RestDataset(srv.Project, new EVRELORObjectDTO { Id = "DS1", Name = "Orders", Type = Model.ObjectType.ReportDefinition, Subtype = Model.ObjectSubtype.ReportCube });
                CreateInsertObjectDialogMessage asked = null;
                // Registered on the shared messenger so the dialog request the view model sends is
                // captured, not shown.
                _messenger.Register<CreateInsertObjectDialogMessage>(this, m => asked = m);

                vm.InsertDatasetsToLiveDossier();
                var picked = new List<Model.Domain.IWorkstationObject> { dataset };
                // The predicate must accept a cube dataset before Execute is called, as the dialog
                // would check.
                Assert.True(asked.CanBeInsertedPredicate(picked));
                // Executing the message stands in for the user's pick in the dialog.
                asked.Execute(picked);

                // InsertDossier receives a dictionary keyed by dataset id.
                Assert.Equal(new[] { "DS1" }, (await inserted.Task.TimeoutAfter()).Keys);
                inserted = new TaskCompletionSource<Dictionary<string, int>>();
                // The drop must take the same insert path and produce the same keys.
                vm.OnBrowserDropCallback(new List<Model.Domain.IWorkstationObject> { dataset });

                Assert.Equal(new[] { "DS1" }, (await inserted.Task.TimeoutAfter()).Keys);
            }
        }
    }
}
