/*
 * Covers the script jobs in three ways: uploading through CommandManagerService, reading content
 * back through the REST data service, and the context menu offered for a script. The upload test
 * answers the open and save dialogs through handlers on the session's messenger, then reads the
 * one request the stub server records. The download tests set a route on the same server and call
 * GetScriptContent directly. Each test builds its own RestSession and disposes it at the end of
 * its block, so routes and recorded requests stay within that test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Tests.Support;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.View.Services.BrowsingDialogMessages;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Widgets.Menus;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>
    /// A script's bytes go to the server (through the command manager, its dialogs answered
    /// as messages) and come back through the REST data service the command manager calls.
    /// </summary>
    public class ScriptTests
    {
        /// <summary>
        /// Upload Script: its open and save dialogs are answered as WindowService answers them when
        /// the user picks a file, then a folder and a name.
        /// </summary>
        [Fact]
        public async Task UploadedScriptIsSavedInTheChosenFolder()
        {
            // The server routes, messenger, texts, environment and project all come from this one
            // session.
            using (var srv = new RestSession())
            {
                // The reply's id is never checked; the test judges the upload by the request body
                // alone.
                srv.Server.On("POST /api/scripts/", 200, "{\"id\":\"S9\"}");
                // The final assertion compares bytes, so this exact array, trailing newline
                // included, must come back from the base64 in the request.
                var code = Encoding.UTF8.GetBytes("print('ok')\n");
                // A GUID name keeps this file apart from any other run's file in the shared temp
                // folder.
                var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".py");
                File.WriteAllBytes(file, code);
                // LocalizedConstantsService is static, so this assignment stays in force for any
                // later test in the same process.
                Constants.LocalizedConstantsService = srv.Texts.Object;
                // Acts as the user picking the file: the handler completes the open dialog message
                // with the temp file's URI.
                srv.Messenger.Register<CreateSystemOpenFileDialogMessage>(this, m => m.Execute(new Uri(file)));
                // Folder F1 and the name clean are the values the assertions later expect in the
                // request body.
                srv.Messenger.Register<CreateGenericSaveDialogMessage>(this, m =>
                    m.Execute(new RestFolder(srv.Project, new FolderDTO { Id = "F1" }), "clean", false, PromptOption.ShowPromptAndDiscardCurrentAnswers, false));
                try
                {
                    // The messenger passed here must be the one the dialog handlers were
                    // registered on, or the dialogs would go unanswered.
                    await new CommandManagerService(srv.Actions, Mock.Of<ICertifyRestObjectService>(), srv.Texts.Object, srv.Messenger)
                        .UploadScript(new List<IWorkstationEnvironment> { srv.Environment }, "main");
                    // The test polls for the request instead of trusting the awaited call alone,
                    // so it also holds if the post leaves after UploadScript's task completes.
                    await Poll.Until(() => srv.Server.Requests.Count == 1);
                }
                finally
                {
                    // The temp file is removed even when the upload or the poll throws.
                    File.Delete(file);
                }

                // Single also fails the test if more than one request reached the server.
                var body = JObject.Parse(srv.Server.Requests.Single().Body);
                Assert.Equal("python", (string)body["type"]);
                Assert.Equal("F1", (string)body["folderId"]);
                Assert.Equal("clean", (string)body["name"]);
                // The content travels as base64 in the JSON, and decoding it must give the file's
                // bytes unchanged.
                Assert.Equal(code, Convert.FromBase64String((string)body["content"]));
            }
        }

        /// <summary>
        /// The stub answers with base64 content, and the test expects GetScriptContent to return
        /// that base64 string undecoded, so the test decodes it itself.
        /// </summary>
        [Fact]
        public async Task DownloadedScriptContentIsTheScriptsBytes()
        {
            using (var srv = new RestSession())
            {
                srv.Server.On("GET /api/scripts/S9", 200, "{\"id\":\"S9\",\"scriptContent\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("print('ok')\n")) + "\"}");

                // The project DTO is passed so the request can name its project, which the header
                // assertion checks.
                var content = await srv.Actions.GetScriptContent(srv.Environment.EnvironmentDTO, srv.Project.ProjectDTO, "S9");

                Assert.Equal("print('ok')\n", Encoding.UTF8.GetString(Convert.FromBase64String(content)));
                // P1 is the project id the request header must carry.
                Assert.Equal("P1", srv.Server.Requests.Single().Headers["X-EVRELOR-ProjectID"]);
            }
        }

        /// <summary>
        /// Open Script's start: the context menu of a selected script, the object menu the menu service builds
        /// for its type, offers Open and Download through the menu view model's own commands.
        /// </summary>
        [WindowsFact("MenuDataItem holds a WPF Visibility, which Mono cannot load.")]
        public void ContextMenuOfAScriptOffersOpenAndDownload()
        {
            using (var srv = new RestSession())
            {
                // Its subtype picks the object type whose default menu is read below.
                var script = new RestScript(srv.Project, new EVRELORObjectDTO { Id = "S9", Name = "clean", Subtype = ObjectSubtype.CommandManagerScriptPython });
                // Most dependencies are empty mocks. Only the environments, the messenger reached
                // through the infrastructure mock, and the texts are session objects, and
                // SelectedObject is the script the commands refer to.
                var menuViewModel = new WorkstationMenuItemViewModel(srv.Environments.Object, Mock.Of<IBroadcastOperationService>(), Mock.Of<IPublishDossierService>(),
                    Mock.Of<IInfrastructureService>(i => i.Messenger == srv.Messenger), Mock.Of<ICertifyRestObjectService>(), Mock.Of<IBrowsingRestObjectService>(),
                    Mock.Of<IOnetierSingleInstance>(), Mock.Of<IOpenExternalWebBrowserService>(), Mock.Of<IGlobalizationService>(), srv.Texts.Object,
                    Mock.Of<IWindowService>(), Mock.Of<IArrangeByService>(), Mock.Of<ISortByService>(), Mock.Of<IPluginManager>(), Mock.Of<ICommandManagerService>())
                { SelectedObject = script };
                var menuService = new WorkstationMenuService(menuViewModel, srv.Texts.Object, Mock.Of<IWindowService>(), Mock.Of<IArrangeByService>(),
                    Mock.Of<ISortByService>(), srv.Messenger, Mock.Of<IPluginManager>());

                // Filtering keeps menu order, so the equality below checks both that the two items
                // are present and their order.
                var scriptItems = menuService.GetDefaultMenu(script.WorkstationObjectType).Where(m => m.Id == MenuItems.ScriptOpen || m.Id == MenuItems.ScriptDownload).ToList();
                // Visibility and enabled state are asserted only after Refresh has evaluated each
                // item against the view model that holds the selected script.
                scriptItems.ForEach(m => m.Refresh(menuViewModel));

                Assert.Equal(new[] { MenuItems.ScriptOpen, MenuItems.ScriptDownload }, scriptItems.Select(m => m.Id));
                Assert.All(scriptItems, m => Assert.True(m.IsVisible && m.IsEnabled));
            }
        }

        [Fact]
        public async Task ScriptDownloadErrorAnswerIsRaisedWithTheServersMessage()
        {
            using (var srv = new RestSession())
            {
                // A 404 whose JSON body carries a code, a message and a server code.
                srv.Server.On("GET /api/scripts/S0", 404, "{\"code\":\"ERR004\",\"message\":\"Script S0 not found\",\"iServerCode\":-2147216373}");

                var ex = await Assert.ThrowsAsync<WorkstationWebException>(() => srv.Actions.GetScriptContent(srv.Environment.EnvironmentDTO, srv.Project.ProjectDTO, "S0"));

                // Contains rather than Equal leaves the exception free to add text around the
                // server's message.
                Assert.Contains("Script S0 not found", ex.Message);
            }
        }
    }
}
