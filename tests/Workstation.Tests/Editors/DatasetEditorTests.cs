/*
 * Tests the dataset editor's view model as it opens the component's data import window and passes
 * the window's tasks on to the server. The mocked CreateDataImportWindow captures the dataset API
 * and the options string that the view model hands over. Each test then reads the captured JSON
 * options and the recorded server requests. The cases are: a new import that uploads a file, a
 * refresh window opened on an existing dataset, and task bodies that carry no taskId.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Tests.Support;
using Workstation.ViewModel;
using Workstation.ViewModel.Services.Operations;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>The dataset editor's view model opening the component's data import window and relaying its tasks.</summary>
    public class DatasetEditorTests
    {
        /// <summary>
        /// The fields are filled by the setup's callback each time the view model creates an import
        /// window. They stay null until Initialize has run.
        /// </summary>
        private readonly Mock<IOnetierSingleInstance> _onetier = new Mock<IOnetierSingleInstance>();
        private string _options;
        private IWorkstationDatasetApi _datasetApi;

        public DatasetEditorTests()
        {
            // The setup matches any arguments and returns a bare editor mock, so the view model's
            // calls on it do nothing.
            _onetier.Setup(o => o.CreateDataImportWindow(It.IsAny<IWorkstationDatasetApi>(), It.IsAny<IDatasetRestApi>(), It.IsAny<string>()))
                .Callback<IWorkstationDatasetApi, IDatasetRestApi, string>((api, rest, options) => { _datasetApi = api; _options = options; })
                .Returns(new Mock<IDatasetEditor>().Object);
        }

        private DatasetEditorViewModel NewViewModel(RestSession srv)
        {
            // The view model gets the session's live REST services and the shared mock
            // infrastructure.
            return new DatasetEditorViewModel(new LiveDataImportAdaptService(srv.Rest, srv.Environments.Object), srv.Rest, _onetier.Object,
                EditorViewModels.Infrastructure(), srv.Actions);
        }

        [Fact]
        public async Task NewDatasetImportGetsTheSessionAndItsFileReachesTheServer()
        {
            using (var srv = new RestSession())
            {
                // This reply stands for the upload that the ImportFile task should send.
                srv.Server.On("POST /servlet/taskProc", 200, "{\"cubeId\":\"C7\"}");
                var vm = NewViewModel(srv);

                // With no name, as SmartFolderCtrlViewModel and DataEditorHelpers open it.
                Assert.NotNull(vm.Initialize("main", srv.Project, null, DatasetWindowType.ImportDatasetWindow));
                // The title is set through the captured API, which is the component's side, and
                // the view model's Title is expected to follow it.
                _datasetApi.Title = "Orders import";
                // The file content goes in base64 under "myFile", so the upload body can be
                // checked for the decoded CSV text.
                var answer = await vm.SendAsync("{\"taskId\":\"ImportFile\",\"fileName\":\"orders.csv\",\"myFile\":\"" +
                    Convert.ToBase64String(Encoding.UTF8.GetBytes("id,qty\n1,5")) + "\"}");

                // The options must carry the session's bearer token, base URL and project. This
                // lets the component call the REST API on its own.
                var rest = JObject.Parse(_options)["restParameter"];
                Assert.Equal("token-1", (string)rest["bearerToken"]);
                Assert.Equal(srv.Server.BaseUrl, (string)rest["baseRestApiUrl"]);
                Assert.Equal("P1", (string)rest["projectId"]);
                Assert.Equal("Orders import", vm.Title);
                Assert.True(answer.IsSuccess);
                Assert.Equal("{\"cubeId\":\"C7\"}", answer.Response);
                // Single() also proves that the task produced exactly one server request.
                var upload = srv.Server.Requests.Single();
                Assert.Contains("id,qty\n1,5", upload.Body);
                Assert.Contains("orders.csv", upload.Body);
                Assert.Equal("P1", upload.Headers["X-EVRELOR-ProjectID"]);
            }
        }

        [Fact]
        public async Task RefreshWindowIsOpenedForTheDatasetInItsFolder()
        {
            using (var srv = new RestSession())
            {
                // In the reply, the ancestor at level 1 (F5) is the dataset's direct folder, and
                // the options should name it as containerId. P1 at level 2 is the project.
                srv.Server.On("GET /api/objects/DS1", 200, "{\"id\":\"DS1\",\"name\":\"Orders\",\"type\":3,\"ancestors\":[{\"name\":\"Project\",\"id\":\"P1\",\"level\":2},{\"name\":\"Sales\",\"id\":\"F5\",\"level\":1}]}");
                var dataset = new RestDataset(srv.Project, new EVRELORObjectDTO { Id = "DS1", Name = "Orders", Type = Model.ObjectType.ReportDefinition }) { ParentDataObject = srv.Project };
                var vm = NewViewModel(srv);

                // This overload is awaited because it fetches the dataset's object info before
                // opening the window.
                Assert.NotNull(await vm.Initialize("main", dataset, DatasetWindowType.RefreshDatasetWindow));

                var options = JObject.Parse(_options);
                Assert.True((bool)options["isEdit"]);
                Assert.Equal((int)DatasetWindowType.RefreshDatasetWindow, (int)options["datasetWindowType"]);
                Assert.Equal("DS1", (string)options["datasetId"]);
                Assert.Equal("F5", (string)options["containerId"]);
                // The object lookup passes the numeric type as a query parameter. The value 3
                // matches the type in the reply.
                Assert.Contains("type=3", srv.Server.Requests.Single().PathAndQuery);
            }
        }

        /// <summary>
        /// One body is valid JSON without a taskId and the other is not JSON at all. Both must fail
        /// before any request is made.
        /// </summary>
        [Theory]
        [InlineData("{\"fileName\":\"orders.csv\"}")]
        [InlineData("not json")]
        public async Task DataImportTaskWithoutTaskIdIsAnsweredAsAnError(string body)
        {
            using (var srv = new RestSession())
            {
                var vm = NewViewModel(srv);
                vm.Initialize("main", srv.Project, null, DatasetWindowType.ImportDatasetWindow);

                var answer = await vm.SendAsync(body);

                Assert.False(answer.IsSuccess);
                Assert.Empty(srv.Server.Requests);
            }
        }
    }
}
