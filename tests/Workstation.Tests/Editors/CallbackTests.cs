/*
 * Tests the answers the component gets for its requests, both from the dossier editor's view model
 * and from the dataset API that the view model returns. Each test opens dossier D1 over a
 * RestSession, registers fake server replies with Server.On, and then checks two things: the
 * answer the component sees, and the requests recorded in Server.Requests. The tests cover a
 * successful dataset execution, refusal of a project that is not open, reshaping of a server
 * error, and refusal of an empty dataset model.
 */
using System.Linq;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Tests.Support;
using Workstation.ViewModel;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>The component's requests answered by the dossier editor and by the dataset API it hands out; their error answers.</summary>
    public class CallbackTests
    {
        /// <summary>
        /// Returns the view model without waiting for a render, because no component window is
        /// mocked and no instance reply is registered.
        /// </summary>
        private static DossierEditorViewModel OpenedOn(RestSession srv)
        {
            var vm = EditorViewModels.Dossier(srv, new Mock<IOnetierSingleInstance>().Object);
            // Opened live; its own execution requests are left unanswered (the tests look at the component's requests only).
            vm.Initialize(new RestDossier(srv.Project, new EVRELORObjectDTO { Id = "D1", Name = "Sales" }), null, new[] { srv.Environment });
            return vm;
        }

        [Fact]
        public async Task DatasetApiOfTheDossierAnswersForTheDossiersProject()
        {
            using (var srv = new RestSession())
            {
                // The canned body should come back unchanged as the answer's Response.
                srv.Server.On("POST /api/dashboards/datasetExecution", 200, "{\"rows\":3}");
                var datasetApi = OpenedOn(srv).GetDatasetApi();

                var answer = await datasetApi.ExecuteDataset("P1", "bW9kZWw=");

                Assert.True(answer.IsSuccess);
                Assert.Equal("{\"rows\":3}", answer.Response);
                // The model string must be sent on as the "model" field of the JSON request body,
                // without being decoded.
                Assert.Equal("bW9kZWw=", (string)JObject.Parse(srv.Server.Requests.Single(r => r.PathAndQuery.EndsWith("datasetExecution")).Body)["model"]);
            }
        }

        [Fact]
        public async Task RequestForAProjectNotOpenIsAnsweredProjectNotFoundWithoutACall()
        {
            using (var srv = new RestSession())
            {
                var vm = OpenedOn(srv);

                // Only the session's own project is open, so P2 should be refused by both entry
                // points.
                var fromEditor = await vm.GetOnetierProjectInfo("P2");
                var fromDatasetApi = await vm.GetDatasetApi().GetOnetierProjectInfo("P2");

                foreach (var answer in new[] { fromEditor, fromDatasetApi })
                {
                    Assert.False(answer.IsSuccess);
                    // The Code is an int. The enum value is cast through uint with unchecked, so a
                    // value above int.MaxValue wraps to its negative bit pattern instead of
                    // throwing.
                    Assert.Equal(unchecked((int)(uint)DossierErrorCode.ProjectNotFound), answer.Code);
                }
                // Checks that no desktops endpoint was requested, so the refusal was decided
                // locally.
                Assert.DoesNotContain(srv.Server.Requests, r => r.PathAndQuery.Contains("/desktops/"));
            }
        }

        [Fact]
        public async Task ServerErrorIsAnsweredWithItsMessageAndCode()
        {
            using (var srv = new RestSession())
            {
                srv.Server.On("GET /api/palettes", 400, "{\"code\":\"ERR006\",\"message\":\"No palettes here\"}");

                var answer = await OpenedOn(srv).GetColorPaletteList();

                Assert.False(answer.IsSuccess);
                // The server's "message" comes back under "error", while "code" keeps its name.
                var error = JObject.Parse(answer.Response);
                Assert.Equal("No palettes here", (string)error["error"]);
                Assert.Equal("ERR006", (string)error["code"]);
            }
        }

        /// <summary>
        /// Both null and the empty string must fail on both entry points, with no datasetExecution
        /// request.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public async Task EmptyDatasetModelIsRefusedBeforeAnyCall(string model)
        {
            using (var srv = new RestSession())
            {
                var vm = OpenedOn(srv);

                Assert.False((await vm.ExecuteDataset("P1", model)).IsSuccess);
                Assert.False((await vm.GetDatasetApi().ExecuteDataset("P1", model)).IsSuccess);
                Assert.DoesNotContain(srv.Server.Requests, r => r.PathAndQuery.Contains("datasetExecution"));
            }
        }
    }
}
