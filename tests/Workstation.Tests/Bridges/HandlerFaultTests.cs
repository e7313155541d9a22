/*
 * Drives each bridge handler into a failure path and checks what the page would receive. An empty
 * environment list, a server error raised as WorkstationWebException, malformed JSON, a missing
 * environment and a repeated window initialisation are each set up with mocks and a fresh
 * Messenger. The resolve and reject Callbacks, the view model's state, or the scripts a Page
 * recorded then show the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.WebBrowserBridges;
using Workstation.ViewModel.WebHandlers;
using Workstation.ViewModel.Widgets;
using Xunit;

namespace Workstation.Tests.Bridges
{
    /// <summary>The error branches the bridge handlers rest on.</summary>
    public class HandlerFaultTests
    {
        [Fact]
        public void EnvironmentHandlerAnswersAnEmptyListWhenNoServerIsDisconnected()
        {
            var envs = new Mock<IEnvironmentService>();
            envs.Setup(s => s.GetEnvironments(It.IsAny<ConnectionStatus>())).ReturnsAsync(new Dictionary<string, IWorkstationEnvironment>());
            var ok = new Callback();

            new EnvironmentHandler(new Messenger(), envs.Object).GetAvailableEnvironments(ok, new Callback());

            // The answer is a JSON array string; an empty dictionary from the service must still
            // resolve, with an empty array, rather than reject.
            Assert.Empty(JArray.Parse((string)ok.Answer[0]));
        }

        [Fact]
        public void ServerErrorIsAnsweredThroughTheRejectCallbackWithItsCode()
        {
            var project = Server.Project();
            var api = new Mock<IAPIDataServiceActions>();
            // The dataset instance lookup fails, so the error reaches the handler before any
            // element lookup could run.
            api.Setup(a => a.GetDatasetRestInstance(project.EnvironmentDTO, project.ProjectDTO, "C1", It.IsAny<CancellationToken>()))
                .ThrowsAsync(new WorkstationWebException(new RestError { Code = "ERR009", Message = "Session expired", IServerCode = RestIServerErrorCode.INVALID_SESSION }));
            var viewModel = new RowLevelFilterEditorViewModel(new Messenger(), api.Object, Mock.Of<IOpenExternalWebBrowserService>(), Mock.Of<IGlobalizationService>());
            viewModel.Initiate(RowLevelFilterDTO.Empty, "{}", new RestDataset(project, new EVRELORObjectDTO { Id = "C1" }));
            var ok = new Callback();
            var fail = new Callback();

            new RowLevelFilterEditorHandler(viewModel).GetAttributeElements(new Dictionary<string, object> { { "attributeID", "A1" }, { "useRestAPI", true } }, ok, fail);

            // The reject callback carries the error as JSON whose Code is the numeric server error
            // code from the RestError, not the ERR009 string.
            var error = JObject.Parse((string)fail.Answer[0]);
            Assert.Equal("Session expired", (string)error["Message"]);
            Assert.Equal((int)RestIServerErrorCode.INVALID_SESSION, (int)error["Code"]);
            Assert.False(ok.Called);
        }

        /// <summary>
        /// The first case breaks the lookup table and the second the property list, so each
        /// argument is shown to throw a JsonException.
        /// </summary>
        [Theory]
        [InlineData("{not json", "[]")]
        [InlineData("{}", "[{\"name\":")]
        public void VLDBEditorGivenBadJsonTakesNoEdit(string lookUpTable, string putDataList)
        {
            var viewModel = new VLDBEditorViewModel(new Messenger());
            var handler = new VLDBEditorHandler(viewModel);

            Assert.ThrowsAny<JsonException>(() => handler.SaveConfiguration(lookUpTable, putDataList));
            // PutDataList stays null, so the exception comes before anything is stored there.
            Assert.Null(viewModel.PutDataList);
        }

        [Fact]
        public void UtilitiesHandlerWithoutAnEnvironmentAnswersVersionZero()
        {
            var ok = new Callback();

            new UtilitiesHandler(Mock.Of<IGlobalizationService>(), Mock.Of<IEnvironmentService>()).GetEnvironmentInfo(ok, new Callback());

            // With no CurrentEnvironmentDto set the handler still resolves, answering version 0
            // and an empty base URL.
            Assert.Equal("{\"WebVersion\":\"0\",\"BaseURL\":\"\"}", ok.Answer[0]);
        }

        [Fact]
        public void WindowHandlerInitialisedTwiceTriggersThePageOnce()
        {
            var messenger = new Messenger();
            var page = new Page("w2");
            var window = new WindowObjectHandler(messenger) { WebBrowserBridge = page.Bridge.Object };
            // A second SetIds with the same ids must not make one post reach this page twice.
            window.SetIds("w2", "p1", null);
            window.SetIds("w2", "p1", null);

            var sender = new WindowObjectHandler(messenger) { WebBrowserBridge = new Page("w1").Bridge.Object };
            sender.SetIds("w1", "p1", null);

            sender.OnPostMessage("refresh");

            Assert.Single(page.Snapshot().Where(s => s.Contains("OnPostMessage")));
        }
    }
}
