/*
 * Calls each bridge handler the way page script would and checks the answer built from mocked
 * program services. Most tests pair a handler with a Callback, parse the resolve arguments as JSON
 * and compare fields. Others read the scripts a Page recorded, messages on a shared Messenger,
 * headers set on a mocked request, or a file written through a save dialog. Where a handler waits
 * on a messenger reply, the test registers the reply before calling the handler.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.DTO.Rest.Vldb;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Infrastructures;
using Workstation.Tests.Support;
using Workstation.Utils;
using Workstation.Utils.WebHandlers;
using Workstation.View.Services;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Infrastructures;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.WebBrowserBridges;
using Workstation.ViewModel.WebHandlers;
using Workstation.ViewModel.Widgets;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Bridges
{
    /// <summary>Each handler called as a page calls it, answering from the program's services.</summary>
    public class HandlerJobTests
    {
        [Fact]
        public void EnvironmentHandler_AnswersTheSavedEnvironments()
        {
            var env = new RestEnvironment(Server.Environment());
            var envs = new Mock<IEnvironmentService>();
            envs.Setup(s => s.GetEnvironments(It.IsAny<ConnectionStatus>()))
                .ReturnsAsync(new Dictionary<string, IWorkstationEnvironment> { { env.UniqueId, env } });
            var handler = new EnvironmentHandler(new Messenger(), envs.Object);
            var ok = new Callback();

            handler.GetAvailableEnvironments(ok, new Callback());

            // The answer is a JSON array; its first entry carries the environment Id as the string
            // 3 and the library URL, both from Server.Environment.
            var first = JArray.Parse((string)ok.Answer[0])[0];
            Assert.Equal("3", (string)first["Id"]);
            Assert.Equal("https://127.0.0.1:1/Library", (string)first["Url"]);
        }

        [Fact]
        public void DialogHandler_ShowSaveDialog_ResolvesTheChosenFolderAndName()
        {
            // The dialog path reads texts through the static Constants service, so a mock is set
            // there before the handler runs.
            Constants.LocalizedConstantsService = Mock.Of<ILocalizedConstantsService>();
            var messenger = new Messenger();
            var page = new Page("plugin-window");
            var folder = new RestFolder(Server.Project(), new FolderDTO { Id = "F1", Name = "Shared Reports" });
            CreateGenericSaveDialogMessage asked = null;
            // This registration takes the dialog's place: it records the request and answers at
            // once with the folder, the name Q3 and two true flags, so the handler resolves
            // without a window.
            messenger.Register<CreateGenericSaveDialogMessage>(this, m => { asked = m; m.Execute(folder, "Q3", true, PromptOption.ShowPromptAndDiscardCurrentAnswers, true); });
            var handler = new DialogHandler(Mock.Of<ILocalizedConstantsService>(), messenger) { WebBrowserBridge = page.Bridge.Object };
            var ok = new Callback();

            handler.ShowSaveDialog("Q3", "Save as", 0, false, ok, new Callback());

            // The request carries the bridge's WindowId, taken from the Page built with
            // plugin-window.
            Assert.Equal("plugin-window", asked.EditorWindowId);
            Assert.Equal("F1", (string)JObject.Parse((string)ok.Answer[0])["Id"]);
            // The resolve callback gets the folder as JSON, then the name and the two booleans
            // passed to Execute; the PromptOption argument is not among them.
            Assert.Equal(new object[] { "Q3", true, true }, new[] { ok.Answer[1], ok.Answer[2], ok.Answer[3] });
        }

        [Fact]
        public void SelectedObjectHandler_AnswersTheServersInformationOnTheSelection()
        {
            var project = Server.Project();
            var dto = new EVRELORObjectDTO { Id = "O1", Name = "Sales", Type = ObjectType.DocumentDefinition };
            var api = new Mock<IAPIDataServiceActions>();
            // The setup matches only this environment, this project and this DTO instance.
            api.Setup(a => a.GetExtraInformation(project.EnvironmentDTO, project.ProjectDTO, dto, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new FullObjectInfo<EVRELORObjectDTO> { Instance = new EVRELORObjectDTO { Id = "O1", Description = "Q3 numbers" } });
            var handler = new SelectedObjectHandler(new Messenger(), api.Object) { SelectedObject = new RestObject(project, dto) };
            var ok = new Callback();

            handler.GetAdditionalInformation(ok, new Callback());

            // The handler's JSON keeps Instance as a nested object, with the description inside it
            // in lower camel case.
            Assert.Equal("Q3 numbers", (string)JObject.Parse((string)ok.Answer[0])["Instance"]["description"]);
        }

        /// <summary>
        /// The messenger delivers the menu command through the handler's private TriggerEvent; its
        /// registration key comes from PluginMenuDataItem, whose base class holds a WPF Visibility
        /// that Mono cannot load, so the test hands the command to TriggerEvent itself.
        /// </summary>
        [Fact]
        public void MenuHandler_PassesThePagesAnswerToThePendingCommand()
        {
            var plugins = new Mock<IPluginManager>();
            plugins.Setup(p => p.RootFolder).Returns(Path.GetTempPath());
            plugins.Setup(p => p.AvailablePackages).Returns(new Dictionary<string, PluginPackageDTO> { { "p1", new PluginPackageDTO { Folder = Path.GetTempPath() } } });
            var page = new Page();
            var handler = new MenuHandler(new Messenger(), plugins.Object) { WebBrowserBridge = page.Bridge.Object };
            PluginCommandExecutionResponse answer = null;
            // The command waits under ItemKey k1; CommandCallback with the same key completes it
            // through the success delegate, which stores the response here.
            var command = new PluginCommandExecutionMessage("p1", "w1", "export", r => answer = r, e => { }) { ItemKey = "k1" };

            // Reflection reaches the non-public instance method; if TriggerEvent were renamed,
            // GetMethod would return null and Invoke would throw.
            typeof(MenuHandler).GetMethod("TriggerEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { command });
            // The page's answer is built as a dynamic object with Response.ResponseValue;
            // ResponseValue true must come out as the command's ReturnValue.
            dynamic response = new ExpandoObject();
            response.ResponseValue = true;
            dynamic result = new ExpandoObject();
            result.Response = response;
            handler.CommandCallback("k1", result);

            // Triggering the command runs a script that calls _MenuHandler.Trigger with the item
            // key in its JSON payload.
            Assert.Contains(page.Snapshot(), s => s.Contains("_MenuHandler.Trigger") && s.Contains("\"item_key\":\"k1\""));
            Assert.True(answer.ReturnValue);
            Assert.Equal("k1", answer.ItemKey);
        }

        [Fact]
        public void WindowObjectHandler_PostsAMessageToEveryWindowOfThePlugin()
        {
            var messenger = new Messenger();
            var senderPage = new Page("w1");
            var otherPage = new Page("w2");
            var sender = new WindowObjectHandler(messenger) { WebBrowserBridge = senderPage.Bridge.Object };
            var other = new WindowObjectHandler(messenger) { WebBrowserBridge = otherPage.Bridge.Object };
            // Both windows belong to plugin p1 on one Messenger; the post from w1 is checked on
            // the other window's page.
            sender.SetIds("w1", "p1", null);
            other.SetIds("w2", "p1", null);

            sender.OnPostMessage("refresh");

            // The other page receives a _WindowObjectHandler.Trigger script whose JSON names the
            // OnPostMessage event and carries the payload.
            Assert.Contains(otherPage.Snapshot(), s => s.Contains("_WindowObjectHandler.Trigger") && s.Contains("\"name\":\"OnPostMessage\",\"payload\":\"refresh\""));
        }

        [Fact]
        public void UtilitiesHandler_AnswersTheWindowsEnvironmentVersionAndUrl()
        {
            var envDto = Server.Environment();
            var envs = new Mock<IEnvironmentService>();
            // The handler must look the environment up by the DTO's Id as the string 3, then read
            // WebVersion from its ApiStatus.
            envs.Setup(s => s.GetEnvironment("3")).ReturnsAsync(new RestEnvironment(envDto) { ApiStatus = new ApiStatusDTO { WebVersion = "11.3.0" } });
            var handler = new UtilitiesHandler(Mock.Of<IGlobalizationService>(), envs.Object) { CurrentEnvironmentDto = envDto };
            var ok = new Callback();

            handler.GetEnvironmentInfo(ok, new Callback());

            var info = JObject.Parse((string)ok.Answer[0]);
            Assert.Equal("11.3.0", (string)info["WebVersion"]);
            Assert.Equal("https://127.0.0.1:1/Library", (string)info["BaseURL"]);
        }

        [Fact]
        public void DataHandler_HeaderThePageAddsGoesOnItsRequests()
        {
            // DataHandler is registered in a private container, so the bridge's service locator
            // can supply it when the page asks for _DataHandler.
            var ioc = new SimpleIoc();
            ioc.Register<DataHandler>();
            var window = new Mock<IPluginBrowserViewModel>();
            window.Setup(w => w.UniqueId).Returns("plugin-window-1");
            var bridge = new WebBrowserFactoryBridge(window.Object, new WorkstationServiceLocator(ioc));
            var requests = new DefaultRequestHandler(Mock.Of<IOpenExternalWebBrowserService>(), Mock.Of<IAssemblyHelpers>(), Mock.Of<ISettings>());
            var repository = new Repository();
            var browser = new Mock<IWebBrowser>();
            browser.Setup(b => b.JavascriptObjectRepository).Returns(repository);
            browser.Setup(b => b.RequestHandler).Returns(requests);
            // After WebBrowser is set, asking the repository for _DataHandler must return a
            // DataHandler, which needs the bridge to answer ResolveObject by registering one.
            bridge.WebBrowser = browser.Object;

            var dataHandler = (DataHandler)repository.BindObjectAsync("_DataHandler");
            // A header added through the page-facing handler must appear on a request passed
            // through the browser's DefaultRequestHandler.
            Assert.True(dataHandler.AddDefaultRequestHeader("X-Plugin", "hypercards"));
            var request = new Mock<IRequest>();
            request.Setup(r => r.Url).Returns("https://127.0.0.1:1/Library/api/cards");
            // SetupProperty makes Headers a settable property, so the assertion reads whatever
            // collection the handler assigns or fills.
            request.SetupProperty(r => r.Headers, new System.Collections.Specialized.NameValueCollection());
            // Only the request argument is given; the other arguments are null here.
            requests.OnBeforeResourceLoad(null, null, null, request.Object, null);

            Assert.Equal("hypercards", request.Object.Headers["X-Plugin"]);
        }

        [Fact]
        public void MessageBundleHandler_AnswersTheComponentsStringsForTheDisplayLocale()
        {
            var onetier = new Mock<IOnetierSingleInstance>();
            // de-DE has the locale id 1031, so the bundle is requested with that id in both
            // arguments; any other display locale would miss this setup.
            onetier.Setup(o => o.GetMessageBundle(1031, 1031)).Returns("{\"Save\":\"Speichern\"}");
            var locator = new Mock<IWorkstationServiceLocator>();
            locator.Setup(l => l.GetInstance<IOnetierSingleInstance>()).Returns(onetier.Object);
            var globalization = new Mock<IGlobalizationService>();
            globalization.Setup(g => g.DisplayLocale).Returns(new CultureInfo("de-DE"));
            // LocalizedConstantsService is the real class here, so the path from display locale to
            // bundle runs through its own code and the mocked locator.
            var handler = new MessageBundleHandler(new LocalizedConstantsService(globalization.Object, Mock.Of<IApplicationData>(), locator.Object), new Messenger());

            Assert.Equal("Speichern", (string)JObject.Parse(handler.GetMessageBundle())["Save"]);
        }

        [Fact]
        public async Task CoverPageWindowHandler_SavesTheNewCoverOnTheServerAndCloses()
        {
            var messenger = new Messenger();
            var project = Server.Project();
            var dto = new EVRELORObjectDTO { Id = "D1", Name = "Sales", Type = ObjectType.DocumentDefinition, CoverPageUrl = "images/old.png" };
            const string cover = "https://127.0.0.1:1/covers/22.jpg";
            var api = new Mock<IAPIDataServiceActions>();
            // The update must carry object D1 and the new cover URL in its last argument, with the
            // other optional values null; VerifyAll fails the test if this call never happens.
            api.Setup(a => a.UpdateEVRELORObject(project.EnvironmentDTO, project.ProjectDTO, It.Is<EVRELORObjectDTO>(o => o.Id == "D1"), null, null, null, cover))
                .ReturnsAsync(dto);
            var viewModel = new CoverPageViewModel(messenger, api.Object, Mock.Of<IOnetierSingleInstance>()) { WindowId = "cover1", SourceObject = new RestDossier(project, dto) };
            var closed = new TaskCompletionSource<WindowActions>();
            // The close arrives as a GenericMessage<WindowActions> sent with cover1 as the token,
            // so this registration hears only this window.
            messenger.Register<GenericMessage<WindowActions>>(this, "cover1", m => closed.TrySetResult(m.Content));
            var handler = new CoverPageWindowHandler(viewModel);

            // GetOriginalUrl answers the dossier's current CoverPageUrl before any change.
            Assert.Equal("images/old.png", handler.GetOriginalUrl());
            handler.SaveChanges(cover);

            // The close message may come after SaveChanges returns, so the test waits up to ten
            // seconds for it instead of reading it at once.
            Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(10000)));
            Assert.Equal(WindowActions.Close, closed.Task.Result);
            api.VerifyAll();
        }

        [Fact]
        public void RowLevelFilterEditorHandler_AnswersTheAttributesElements()
        {
            var project = Server.Project();
            var api = new Mock<IAPIDataServiceActions>();
            api.Setup(a => a.GetDatasetRestInstance(project.EnvironmentDTO, project.ProjectDTO, "C1", It.IsAny<CancellationToken>()))
                .ReturnsAsync(new DatasetInstanceRestDTO { Id = "I1" });
            // The element lookup needs the instance I1 from the first call, together with the
            // attribute, search pattern, offset and limit from the options, all passed as strings.
            api.Setup(a => a.GetAttributeElements(project.EnvironmentDTO, project.ProjectDTO, It.Is<DatasetInstanceRestDTO>(i => i.Id == "I1"), "A1", "Bo", "0", "50", It.IsAny<CancellationToken>()))
                .ReturnsAsync(new AttributeElementsDTO { Size = 1, Data = "[{\"name\":\"Boston\"}]" });
            var viewModel = new RowLevelFilterEditorViewModel(new Messenger(), api.Object, Mock.Of<IOpenExternalWebBrowserService>(), Mock.Of<IGlobalizationService>());
            viewModel.Initiate(RowLevelFilterDTO.Empty, "{}", new RestDataset(project, new EVRELORObjectDTO { Id = "C1", Name = "Sales cube", Type = ObjectType.ReportDefinition }));
            var handler = new RowLevelFilterEditorHandler(viewModel);
            var ok = new Callback();

            var options = new Dictionary<string, object> { { "attributeID", "A1" }, { "searchPattern", "Bo" }, { "offset", "0" }, { "limit", "50" }, { "useRestAPI", true } };
            handler.GetAttributeElements(options, ok, new Callback());

            // The answer's elements array holds the entries from the server's Data string.
            Assert.Equal("Boston", (string)JObject.Parse((string)ok.Answer[0])["elements"][0]["name"]);
        }

        [Fact]
        public void M11_VLDBEditorHandler_GivesThePropertiesAndTakesTheEdits()
        {
            // A property key joins the set name and the property name with a slash, as in
            // Joins/Join Type.
            var viewModel = new VLDBEditorViewModel(new Messenger()) { SelectedPropertyKey = "Joins/Join Type" };
            viewModel.Initiate(new List<VLDBPropertySetDTO> { new VLDBPropertySetDTO { Name = "Joins", Properties = new List<VLDBPropertyDTO> { new VLDBPropertyDTO { Name = "Join Type", Value = 1L } } } },
                new Dictionary<string, object> { { "unchanged", true } });
            var handler = new VLDBEditorHandler(viewModel);

            // GenerateParameters answers JSON whose Data field is itself a JSON string, hence the
            // second parse.
            Assert.Equal("Joins", (string)JArray.Parse((string)JObject.Parse(handler.GenerateParameters())["Data"])[0]["name"]);
            Assert.Equal("Joins/Join Type", handler.GetSelectedPropertyKey());
            // SaveConfiguration takes the lookup table and the property list as JSON strings;
            // Json.NET reads whole numbers as long, so 2 is stored as 2L.
            Assert.True(handler.SaveConfiguration("{\"Joins/Join Type\":2}", "[{\"name\":\"Joins\",\"properties\":[{\"name\":\"Join Type\",\"value\":2}]}]"));

            Assert.Equal(2L, viewModel.LookUpTable["Joins/Join Type"]);
            Assert.Equal("Join Type", viewModel.PutDataList[0].Properties[0].Name);
        }

        [Fact]
        public async Task M12_VLDBSummaryHandler_GivesTheServersPropertiesAndExportsThemToAFile()
        {
            var messenger = new Messenger();
            var project = Server.Project();
            var report = new RestObject(project, new EVRELORObjectDTO { Id = "R1", Name = "Sales", Type = ObjectType.ReportDefinition });
            var api = new Mock<IAPIDataServiceActions>();
            api.Setup(a => a.GetObjectVLDBPropertySets(project.EnvironmentDTO, project.ProjectDTO, "R1", ObjectType.ReportDefinition, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new List<VLDBPropertySetDTO> { new VLDBPropertySetDTO { Name = "Joins", Properties = new List<VLDBPropertyDTO>() } });
            var viewModel = new VLDBSummaryViewModel(messenger, api.Object, Mock.Of<ILocalizedConstantsService>());
            // Initiate fetches the property sets before GenerateParameters is called, so the
            // answer already holds Joins.
            await viewModel.Initiate(report);
            var file = Path.Combine(Path.GetTempPath(), $"vldb-{Guid.NewGuid():N}.csv");
            // The save dialog is answered at once with a unique temp file, so the export writes
            // there without opening a window.
            messenger.Register<CreateSystemSaveFileDialogMessage>(this, m => m.Execute(new Uri(file)));
            var handler = new VLDBSummaryHandler(viewModel, "props1");

            Assert.Equal("Joins", (string)JObject.Parse(handler.GenerateParameters())["vldbpropertysetlist"][0]["name"]);
            // The file may not be written yet when ExportCSVFile returns, so the test polls until
            // it exists and has content.
            Assert.True(handler.ExportCSVFile("Property Set,Property\r\nJoins,Join Type"));

            try
            {
                await Poll.Until(() => File.Exists(file) && new FileInfo(file).Length > 0);
                // Encoding.Unicode.GetString keeps a byte-order mark as a character, so the file
                // must be UTF-16 little-endian with no mark for the text to match.
                Assert.Equal("Property Set,Property\r\nJoins,Join Type", Encoding.Unicode.GetString(File.ReadAllBytes(file)));
            }
            finally { File.Delete(file); }
        }
    }
}
