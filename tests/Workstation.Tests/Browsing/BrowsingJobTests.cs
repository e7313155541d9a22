/*
 * Exercises the browsing jobs against an in-process LocalServer held by the RestSession fixture.
 * Each test registers canned replies for the REST routes it expects and drives one of the
 * program's services or view models. It then reads the recorded requests back to check path,
 * query, headers and JSON body. The fixture supplies the environment, project P1, the REST lookup
 * and action services and a mocked text service, and the Messenger carries what services
 * broadcast. xUnit builds a new instance per test, so every test gets its own fixture and
 * messenger, and Dispose releases the fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model;
using Workstation.Model.ACL;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Local;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.RestServer;
using Workstation.Model.Utils;
using Workstation.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.ConstantData;
using Workstation.Model.Domain.Local;
using Workstation.ViewModel.Classes;
using Workstation.Tests.Support;
using static Workstation.Tests.Support.Poll;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Services.Widgets;
using Xunit;

namespace Workstation.Tests.Browsing
{
    /// <summary>One test per browsing job, through the program's services against a LocalServer.</summary>
    public class BrowsingJobTests : IDisposable
    {
        /// <summary>
        /// Every helper and service below shares this fixture's Server, Texts mock, Actions and
        /// Rest services, so a route registered with f.Server.On answers whichever service the test
        /// builds.
        /// </summary>
        private readonly RestSession f = new RestSession();
        /// <summary>
        /// A Messenger of this instance rather than the default one, so registrations made in a
        /// test stay local to that test.
        /// </summary>
        private readonly Messenger messenger = new Messenger();

        // The program's constants read their texts through the static service.
        public BrowsingJobTests() => Workstation.Utils.Constants.LocalizedConstantsService = f.Texts.Object;

        public void Dispose() => f.Dispose();

        /// <summary>
        /// Builds the service under test from the fixture's lookups and actions. The file service
        /// is always a bare mock, and the editing service is a bare mock unless a test passes one.
        /// Each call gives a new instance, so a test that calls Browsing() twice uses two services
        /// on the same server.
        /// </summary>
        private BrowsingRestObjectService Browsing(IEditingDossierService editing = null) =>
            new BrowsingRestObjectService(f.Lookups, f.Actions, new Mock<IMSTRFileService>().Object,
                editing ?? new Mock<IEditingDossierService>().Object, f.Texts.Object, messenger);

        /// <summary>
        /// A folder in project P1. The name defaults because the tests that use it check only the
        /// id.
        /// </summary>
        private RestFolder Folder(string id, string name = "Shared") =>
            new RestFolder(f.Project, new FolderDTO { Id = id, Name = name, Type = ObjectType.Folder });

        /// <summary>
        /// Builds the dossier through the DTO's Create extension, optionally under a parent
        /// container; its type is what later shows up as type=55 in request queries.
        /// </summary>
        private RestObject Dossier(string id, string name, IWorkstationContainer parent = null) =>
            new EVRELORObjectDTO { Id = id, Name = name, Type = ObjectType.DocumentDefinition, Subtype = ObjectSubtype.ReportWritingDocument, ViewMedia = ViewMedia.HTML5 }
                .Create(f.Project, parent);

        /// <summary>
        /// Parses the recorded request body as JSON. It throws on a non-JSON body, so use it only
        /// on requests that send JSON.
        /// </summary>
        private static JObject Body(LocalServer.Request r) => JObject.Parse(r.Body);

        [Fact]
        public async Task SmartFolderListsDossiersOfEachProject()
        {
            // The two results differ in id, name and viewMedia. The single result asserted below
            // shows that GetDossiers drops R1 on its viewMedia value.
            f.Server.On("GET /api/searches/results", 200, "{\"result\":[{\"id\":\"D1\",\"name\":\"Sales\",\"type\":55,\"subtype\":14081,\"viewMedia\":1879048192},{\"id\":\"R1\",\"name\":\"Doc\",\"type\":55,\"subtype\":14081,\"viewMedia\":0}],\"totalItems\":2}");
            // The environment must list the project as a child. The search is sent with that
            // project's id in the X-EVRELOR-ProjectID header.
            f.Environment.Children = new List<IWorkstationObject> { f.Project };
            var got = new List<IWorkstationObject>();

            // Results arrive through the callback, and the error callback rethrows, so a failure
            // inside the service fails the test instead of being swallowed.
            await Browsing().GetDossiers(new[] { f.Environment }, got.AddRange, e => throw e, CancellationToken.None);

            var dossier = Assert.Single(got);
            Assert.Equal("Sales", dossier.Name);
            Assert.Equal(ClientObjectType.Dossier, dossier.WorkstationObjectType);
            var req = f.Last("GET");
            // StartsWith, because the query goes on after offset=0 with parameters this test does
            // not pin.
            Assert.StartsWith("/api/searches/results?type=14083&getAncestors=false&offset=0", req.PathAndQuery);
            Assert.Equal("P1", req.Headers["X-EVRELOR-ProjectID"]);
        }

        [Fact]
        public async Task ProjectRootListsFoldersAndMyPersonalObjects()
        {
            // The hidden folder H1 is in the reply to show that it is left out of the listing.
            f.Server.On("GET /api/folders", 200, "[{\"id\":\"F1\",\"name\":\"Shared Reports\",\"type\":8,\"subtype\":2048},{\"id\":\"H1\",\"name\":\"hidden\",\"type\":8,\"subtype\":2048,\"hidden\":true}]");
            // The personal folder is fetched by its own request. Its server name "x" is replaced
            // by the localized MY_PERSONAL_OBJECTS_FOLDER text set up on the next line.
            f.Server.On("GET /api/objects/folders/19", 200, "{\"id\":\"MY\",\"name\":\"x\",\"type\":8,\"subtype\":2048,\"acl\":[]}");
            f.Texts.Setup(t => t.MY_PERSONAL_OBJECTS_FOLDER).Returns("My Objects");

            var children = await Browsing().FetchContentOfRestContainer(f.Project);

            // Order matters: the server's visible folders come first and the personal folder is
            // appended after them.
            Assert.Equal(new[] { "F1", "MY" }, children.Select(c => c.Id));
            Assert.Equal("Shared Reports", children[0].Name);
            Assert.Equal("My Objects", ((RestObject)children[1]).EVRELORObjectDTO.Name);
            Assert.Equal(ClientObjectType.MyPersonalObjectsFolder, children[1].WorkstationObjectType);
        }

        [Fact]
        public async Task MyLibraryListsActiveShortcutsAndRemovesOne()
        {
            // S2 is inactive and has no target, so only S1 should become a shortcut.
            f.Server.On("GET /api/library/", 200, "[{\"id\":\"S1\",\"name\":\"Sales\",\"active\":true,\"projectId\":\"P1\",\"target\":{\"id\":\"D1\",\"name\":\"Sales\",\"type\":55,\"subtype\":14081}},{\"id\":\"S2\",\"name\":\"Old\",\"active\":false,\"projectId\":\"P1\"}]");
            f.Server.On("DELETE /api/dossierPersonalView/", 204, "");
            // The library lookup finds projects through AllChildren, while the smart-folder test
            // above sets Children.
            f.Environment.AllChildren.Add(f.Project);
            var got = new List<IWorkstationObject>();

            await Browsing().GetLibraryContents(new[] { f.Environment }, got.AddRange, e => throw e, CancellationToken.None);
            var shortcut = Assert.IsType<RestLibraryShortcut>(Assert.Single(got));
            // Removal runs on a second service instance. The DELETE body carries the shortcut's
            // own id and name, S1 and "Sales", not the target dossier's id D1.
            Assert.True(await Browsing().RemoveShortcutFromLibrary(shortcut, "w"));

            var body = Body(f.Last("DELETE"));
            Assert.Equal("S1", (string)body["nodeId"]);
            Assert.Equal("Sales", (string)body["nodeName"]);
        }

        [Fact]
        public void SearchBoxSendsItsKeywordsToItsWindowAndFolderModeHasItsArrangeList()
        {
            // GetData is checked with Assert.Same below, so it hands back the very list objects
            // held by this data, not copies.
            var data = new ArrangeByData();
            var arrange = new ArrangeByService(data);
            // WindowId scopes the status messages: the registration below uses "w1" as its token,
            // so it collects only messages sent for this window.
            var search = new SearchCtrlViewModel(messenger) { WindowId = "w1" };
            search.Initialize(new MainViewModelStatus());
            var searches = new List<object>();
            // Only SearchBy changes are kept, so other status changes the view model may send do
            // not disturb the expected sequence.
            messenger.Register<MainViewModelStatusChangedMsg>(this, "w1", m => { if (m.ChangedUIElement == ChangedStatusElement.SearchBy) searches.Add(m.NewValue); });

            search.SearchKeyWords = "sales";
            search.SearchCommand.Execute(null);
            // Clearing sends a second SearchBy carrying an empty keyword, which is how an emptied
            // search box reaches the window.
            search.CleanKeyWordsCommand.Execute(null);

            // Each value is a keyword/options pair compared by value, and the order shows the
            // search first and the clear second.
            Assert.Equal(new object[] { new KeyValuePair<string, SearchOptions>("sales", SearchOptions.Default), new KeyValuePair<string, SearchOptions>("", SearchOptions.Default) }, searches);
            Assert.Same(data.FolderModeArrangeByList, arrange.GetData(SmartFolder.Folder, null));
            Assert.Same(data.MyLibraryArrangeByList, arrange.GetData(SmartFolder.MyLibrary, null));
        }

        [Fact]
        public async Task NewFolderIsPostedUnderTheParent()
        {
            f.Server.On("POST /api/folders", 201, "{\"id\":\"F9\",\"name\":\"New Folder 1\",\"type\":8,\"subtype\":2048}");

            // Called on the actions service directly, with an empty description and F1 as the
            // parent.
            var created = await f.Actions.CreateNewFolder(f.Env, f.Project.ProjectDTO, (FolderDTO)Folder("F1").EVRELORObjectDTO, "New Folder 1", string.Empty);

            Assert.Equal("F9", created.Id);
            // An exact string: the property order and the empty description are part of what the
            // server receives.
            Assert.Equal("{\"name\":\"New Folder 1\",\"description\":\"\",\"parentId\":\"F1\"}", f.Last("POST").Body);
            Assert.Equal("P1", f.Last("POST").Headers["X-EVRELOR-ProjectID"]);
        }

        [Fact]
        public async Task RenameSendsOnlyTheNewName()
        {
            f.Server.On("PUT /api/objects/D1", 200, "{\"id\":\"D1\",\"name\":\"Q3 Sales\",\"type\":55,\"subtype\":14081}");

            // Only the new name is passed, and only the name should appear in the body.
            var renamed = await f.Actions.RenameEVRELORObject(f.Env, f.Project.ProjectDTO, Dossier("D1", "Sales").EVRELORObjectDTO, "Q3 Sales");

            Assert.Equal("Q3 Sales", renamed.Name);
            var req = f.Last("PUT");
            // The object's type travels as a query parameter next to the id in the path.
            Assert.Equal("/api/objects/D1?type=55", req.PathAndQuery);
            Assert.Equal("{\"name\":\"Q3 Sales\"}", req.Body);
        }

        [Fact]
        public async Task DeleteRemovesEachObjectOnTheServer()
        {
            f.Server.On("DELETE /api/objects/D1", 204, "");
            f.Server.On("DELETE /api/objects/D2", 204, "");
            // Both dossiers share one parent folder. DeleteRestObjects returns the deleted
            // objects, which are counted below.
            var parent = Folder("F1");
            var objects = new[] { Dossier("D1", "a", parent), Dossier("D2", "b", parent) };

            var deleted = await Browsing().DeleteRestObjects(objects, "w");

            Assert.Equal(2, deleted.Count);
            // One DELETE per object, sent in the order given.
            Assert.Equal(new[] { "/api/objects/D1?type=55", "/api/objects/D2?type=55" }, f.Server.Requests.Where(r => r.Method == "DELETE").Select(r => r.PathAndQuery));
        }

        [Fact]
        public async Task PasteCopiesIntoTheTargetFolder()
        {
            f.Server.On("POST /api/objects/D1/copy", 200, "{\"id\":\"D1C\",\"name\":\"Sales\",\"type\":55,\"subtype\":14081,\"viewMedia\":1879048192}");
            var target = Folder("F2");

            // The source sits in F1. The copy request carries only the target folder id, and the
            // returned object is built from the server's reply (id D1C).
            var copies = await Browsing().PasteRestObjects(new[] { Dossier("D1", "Sales", Folder("F1")) }, target, "w");

            var copy = Assert.Single(copies);
            Assert.Equal("D1C", copy.Id);
            var req = f.Last("POST");
            Assert.Equal("/api/objects/D1/copy?type=55", req.PathAndQuery);
            Assert.Equal("F2", (string)Body(req)["folderId"]);
        }

        [Fact]
        public async Task MoveToPutsTheDestinationFolder()
        {
            f.Server.On("PUT /api/objects/D1", 204, "");
            var target = Folder("F2");

            // The move reply is a 204 with no body. The moved object keeps its id and is added to
            // target.Children on the client.
            var moved = await Browsing().MoveRestObjectToAnotherFolder(new[] { Dossier("D1", "Sales", Folder("F1")) }, target, "w");

            Assert.Equal("D1", Assert.Single(moved).Id);
            Assert.Contains(moved[0], target.Children);
            Assert.Equal("{\"destinationFolderId\":\"F2\"}", f.Last("PUT").Body);
        }

        [Fact]
        public async Task CertifySendsTheFlagForEachObject()
        {
            f.Server.On("PUT /api/objects/D1/certify", 200, "{\"id\":\"D1\",\"name\":\"Sales\",\"type\":55,\"subtype\":14081,\"certifiedInfo\":{\"certified\":true}}");
            var sent = new List<DataObjectOperation>();
            // Collects DataObjectOperation messages sent with an empty token. CertifyRestObjects
            // broadcasts one listing the certified objects.
            messenger.Register<DataObjectOperation>(this, string.Empty, sent.Add);

            await new CertifyRestObjectService(messenger, f.Actions).CertifyRestObjects(new[] { Dossier("D1", "Sales") }, true, "w");

            // The flag is sent as "True", the default string form of a C# bool.
            Assert.Equal("/api/objects/D1/certify?type=55&certify=True", f.Last("PUT").PathAndQuery);
            Assert.Equal("D1", Assert.Single(Assert.Single(sent).TargetList).Id);
        }

        [Fact]
        public async Task PropertiesReadTheObjectAndApplyNameAndDescription()
        {
            f.Server.On("GET /api/objects/D1", 200, "{\"id\":\"D1\",\"name\":\"Sales\",\"type\":55,\"subtype\":14081,\"description\":\"old\",\"acl\":[{\"trusteeId\":\"U1\",\"rights\":255}]}");
            f.Server.On("PUT /api/objects/D1", 200, "{\"id\":\"D1\",\"name\":\"Sales 2\",\"type\":55}");
            var dto = Dossier("D1", "Sales").EVRELORObjectDTO;

            // info.Instance is the server's copy of the object, with description "old" and the
            // ACL, and it is this copy that the update below receives.
            var info = await f.Actions.GetExtraInformation(f.Env, f.Project.ProjectDTO, dto);
            await f.Actions.UpdateEVRELORObject(f.Env, f.Project.ProjectDTO, info.Instance, "Sales 2", "S2", "new");

            Assert.Equal("old", info.Instance.Description);
            Assert.Equal("U1", Assert.Single(info.ACL).TrusteeId);
            // The body order is name, description, abbreviation, which differs from the argument
            // order (name, abbreviation, description).
            Assert.Equal("{\"name\":\"Sales 2\",\"description\":\"new\",\"abbreviation\":\"S2\"}", f.Last("PUT").Body);
        }

        [Fact]
        public async Task AclChangesAreSentAsReplaceAddAndRemove()
        {
            f.Server.On("GET /api/searches/results", 200, "{\"result\":[{\"id\":\"B\",\"name\":\"Bob\",\"type\":34,\"subtype\":8704}],\"totalItems\":1}");
            f.Server.On("PUT /api/objects/D1", 200, "{\"id\":\"D1\",\"type\":55}");
            // Trustee A changes from Read to FullPermission between the current and edited lists,
            // which the server receives as a REPLACE.
            var a = new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.Read, Type = TrusteeType.User };
            var aWider = new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.FullPermission, Type = TrusteeType.User };
            // The denied Everyone entry is only in the current list, so it comes out as a REMOVE.
            var everyone = ACLHelper.GetEveryOneGroupDeniedDTO();

            // ACLManagementViewModel can't run under Mono (its trustee items, WidgetCollectionDataItem, hold a WPF Visibility): the search and the PUT get plain data.
            Assert.Equal("Bob", Assert.Single(await new RestAPIUserGroupServiceLookups(f.Rest, f.Texts.Object).SearchUsersAndUserGroupsByName(f.Env, "Bob")).Name);
            // ToACLDataObjects yields a list, so B can be appended. B appears only in the edited
            // list, so it produces ADD entries.
            var added = new[] { aWider }.ToACLDataObjects();
            added.Add(new AccessControlListDataObject { Id = "B", TrusteeType = TrusteeType.User, ACLGroup = AccessControlGroup.View });
            // The first list is the current ACL and the second the edited one; the service sends
            // the difference between them.
            await f.Actions.UpdateEVRELORObjectACL(f.Env, f.Project.ProjectDTO, Dossier("D1", "Sales").EVRELORObjectDTO,
                new[] { a, everyone }.ToACLDataObjects(), added);

            Assert.StartsWith("/api/searches/results?type=34&", f.Last("GET").PathAndQuery);
            Assert.Contains("name=Bob", f.Last("GET").PathAndQuery);
            // Flattens each acl entry to "op trustee denied", so order, trustee and denied flag
            // are compared in one assertion.
            var ops = ((JArray)Body(f.Last("PUT"))["acl"]).Select(o => (string)o["op"] + " " + (string)o["trustee"] + " " + (bool)o["denied"]).ToList();
            // View: browse, read, use and execute granted, the rest denied.
            Assert.Equal(new[] { "REPLACE A False", "ADD B False", "ADD B True", "REMOVE " + UserManagementConstants.EVERYONE_GROUP_ID + " True" }, ops);
        }

        [Fact]
        public async Task RowLevelFilterIsReadPerUserAndSaved()
        {
            // The reply maps user ids to views. Views["U1"] reads that user's view back out.
            f.Server.On("GET /api/datasets/DS/securityFilterViews", 200, "{\"securityFilterViews\":{\"U1\":{\"content\":\"Region=East\"}}}");
            f.Server.On("PUT /api/datasets/DS/securityFilterViewsPerUser/U1", 204, "");

            var view = await f.Actions.GetSecurityFilterView(f.Env, f.Project.ProjectDTO, "DS", "U1");
            // The view is written back unchanged, so the PUT body must still carry the same
            // content.
            await f.Actions.UpdateSecurityFilterView(f.Env, f.Project.ProjectDTO, "DS", "U1", view.Views["U1"]);

            // The user id travels in the GET's query but in the PUT's path.
            Assert.Equal("/api/datasets/DS/securityFilterViews?userId=U1", f.Last("GET").PathAndQuery);
            Assert.Contains("\"content\":\"Region=East\"", f.Last("PUT").Body);
        }

        [Fact]
        public async Task VldbPropertySetsAreReadEditedAndReset()
        {
            f.Server.On("GET /api/objects/R1/vldb/propertySets", 200, "[{\"name\":\"Joins\",\"properties\":[{\"name\":\"Cartesian\",\"value\":1,\"defaultValue\":0}]}]");
            f.Server.On("PUT /api/objects/R1/vldb/propertySets/Joins", 204, "");
            f.Server.On("DELETE /api/objects/R1/vldb/propertySets", 204, "");

            // The object type is passed on every call and appears as type=3 in the reset's query.
            var sets = await f.Actions.GetObjectVLDBPropertySets(f.Env, f.Project.ProjectDTO, "R1", ObjectType.ReportDefinition);
            // The edited properties go as raw JSON text to the set named in the path.
            var put = await f.Actions.UpdateObjectVLDBPropertySets(f.Env, f.Project.ProjectDTO, "R1", sets[0].Name, ObjectType.ReportDefinition, "[{\"name\":\"Cartesian\",\"value\":2}]");
            // The reset is one DELETE covering all of the object's property sets.
            var reset = await f.Actions.DeleteObjectVLDBPropertySets(f.Env, f.Project.ProjectDTO, "R1", ObjectType.ReportDefinition);

            Assert.Equal("Joins", Assert.Single(sets).Name);
            Assert.Equal(Workstation.Model.Services.Rest.RestStatus.Success, put.Status);
            Assert.Equal(Workstation.Model.Services.Rest.RestStatus.Success, reset.Status);
            Assert.Equal("/api/objects/R1/vldb/propertySets?type=3", f.Last("DELETE").PathAndQuery);
        }

        [Fact]
        public async Task CoverPageIsSavedAsTheIconPath()
        {
            f.Server.On("PUT /api/objects/D1", 200, "{\"id\":\"D1\",\"name\":\"Sales\",\"type\":55,\"iconPath\":\"https://covers.test/22.jpg\"}");

            // Name, abbreviation and description are null, and they are left out of the body, so
            // only iconPath is sent.
            var dto = await f.Actions.UpdateEVRELORObject(f.Env, f.Project.ProjectDTO, Dossier("D1", "Sales").EVRELORObjectDTO, null, null, null, "https://covers.test/22.jpg");

            Assert.Equal("{\"iconPath\":\"https://covers.test/22.jpg\"}", f.Last("PUT").Body);
            Assert.Equal("D1", dto.Id);
        }

        [Fact]
        public async Task RelatedContentKeepsRecommendationsOfKnownProjects()
        {
            // The second recommendation belongs to project P9, which is not in the list of known
            // projects passed below.
            f.Server.On("GET /api/objects/D1/recommendations", 200, "{\"result\":[{\"id\":\"D7\",\"name\":\"Margins\",\"type\":55,\"subtype\":14081,\"projectId\":\"P1\"},{\"id\":\"X\",\"name\":\"Other\",\"type\":55,\"subtype\":14081,\"projectId\":\"P9\"}],\"totalItems\":2}");
            var got = new List<IWorkstationObject>();

            // Only recommendations whose projectId matches a given project reach the callback, so
            // "Other" is dropped.
            await new RecommendationService(f.Actions, f.Texts.Object).GetRecommendations(Dossier("D1", "Sales"), new List<RestProject> { f.Project }, got.AddRange, e => throw e);

            Assert.Equal("Margins", Assert.Single(got).Name);
            Assert.StartsWith("/api/objects/D1/recommendations?", f.Last("GET").PathAndQuery);
        }

        [Fact]
        public void UsageAnalyticsUrlPointsAtTheEmbeddedPageWithTheObjectFilter()
        {
            // The metadata id is the first part of the object filter asserted below.
            f.Environment.MetaDataId = "META";

            // The page address keeps only the scheme, host and port of the library URL. The full
            // library URL is still passed along as a parameter.
            var url = PlatformAnalyticsHelper.GetDossierAnalyticsUrl("http://127.0.0.1:8080/Library/", "PA1", Dossier("D1", "Sales"));

            Assert.StartsWith("http://127.0.0.1:8080/Assets/Embedded/ProjectAnalytics.html?", url);
            var q = Uri.UnescapeDataString(url);
            Assert.Contains("ProjectId=PA1", q);
            Assert.Contains("LibraryUrl=http://127.0.0.1:8080/Library/", q);
            // The filter joins metadata id, project id and object id, with escaped colons between
            // them.
            Assert.Contains("META\\:P1\\:D1", q);
        }

        [Fact]
        public async Task DownloadWritesTheDossierBinaryToTheChosenFile()
        {
            var bytes = new byte[] { 1, 2, 3, 250 };
            // The reply carries the binary Base64-encoded in "data". One byte above 127 checks
            // that the round trip keeps raw bytes.
            f.Server.On("GET /api/dashboards/D1", 200, "{\"data\":\"" + Convert.ToBase64String(bytes) + "\"}");
            var settings = new Mock<ISettings>();
            // The file service is given an empty recent-files list rather than the mock's default.
            settings.Setup(s => s.RecentFiles).Returns(new List<Workstation.Model.Domain.Local.ILocalFileInfo>());
            var editing = new EditingDossierService(f.Actions, new EVRELORFileService(settings.Object));
            // A uniquely named temp file; the finally block deletes it even when an assertion
            // fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".evrelor");
            try
            {
                var binary = await editing.GetBinary(Dossier("D1", "Sales"));
                await editing.SaveFileBinary(new LocalFileInfo(file), binary);
                Assert.Equal(bytes, File.ReadAllBytes(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public async Task ShareLinkAndTheIdentityTokenItCarries()
        {
            // The token comes back in a response header of an empty 204 reply.
            f.Server.On("POST /api/auth/identityToken", r => new LocalServer.Reply { Status = 204, Headers = { ["X-EVRELOR-IdentityToken"] = "ID42" } });

            // The share link is built on the client from the server base URL, the project id and
            // the object id.
            var link = Dossier("D1", "Sales").CreateShareLink();
            var token = await f.Rest.GetIdentityToken(f.Env);

            Assert.Equal(f.Server.BaseUrl + "app/P1/D1/publish", link);
            Assert.Equal("ID42", token);
            // The identity-token request authenticates with the fixture session's auth token.
            Assert.Equal("token-1", f.Last("POST").Headers["X-EVRELOR-AuthToken"]);
        }

        [Fact]
        public void DocumentLinkPointsAtTheServersPublishPage()
        {
            // GetRSDLink builds on the environment's DossierServerURL, so setting it here fixes
            // the base of the link.
            f.Env.DossierServerURL = "http://127.0.0.1:8080/Library/";
            var doc = new EVRELORObjectDTO { Id = "R1", Name = "Doc", Type = ObjectType.DocumentDefinition, Subtype = ObjectSubtype.ReportWritingDocument }.Create(f.Project);

            Assert.Equal("http://127.0.0.1:8080/Library/app/P1/R1/publish", new EditingRSDService().GetRSDLink(doc));
        }

        [Fact]
        public async Task PublishPostsRecipientsAndTheEmailCarriesTheDossier()
        {
            f.Server.On("POST /api/library", 204, "");
            f.Server.On("POST /api/emails", 204, "");
            // Format strings: the subject takes the sender's name, the body takes the sender and
            // the dossier name, and the greeting takes the recipient.
            f.Texts.Setup(t => t.EMAIL_RECEIVER_SUBJECT).Returns("{0} shared a dossier");
            f.Texts.Setup(t => t.EMAIL_RECEIVER_BODY).Returns("{0} shared {1} with you");
            f.Texts.Setup(t => t.EMAIL_GREETING).Returns("Hi {0}");
            // SendEmailHelper keeps its own static text service, which must be set apart from
            // Constants.
            SendEmailHelper.LocalizedConstantsService = f.Texts.Object;
            f.Environment.Owner = new UserInfoDTO { Id = "U1", Name = "Ann" };
            var publish = new PublishDossierService(messenger, new Mock<IEditingDossierService>().Object, f.Actions, f.Texts.Object, new Mock<ICertifyRestObjectService>().Object);
            // The dossier name contains "&" so the test can check that it is HTML-escaped in the
            // email.
            var dialog = new SendToLibrariesDialogViewModel(f.Actions, messenger, null, publish, f.Texts.Object) { SourceObjects = new List<IWorkstationObject> { Dossier("D1", "Sales & Margin") } };
            dialog.SelectedUsersOrUserGroups.Add(new EVRELORObjectDTO { Id = "U2", Name = "Bo" });

            // The command completes on its own schedule, so the test polls until both email posts
            // are recorded.
            dialog.SendToLibrariesCommand.Execute(null);
            await Until(() => f.Server.Requests.Count(r => r.PathAndQuery == "/api/emails") == 2);

            // The publisher is given the dossier too, and gets a notice of its own.
            Assert.Equal("{\"objectId\":\"D1\",\"recipients\":[{\"id\":\"U2\"},{\"id\":\"U1\"}]}", f.Server.Requests.First(r => r.PathAndQuery == "/api/library").Body);
            var emails = f.Server.Requests.Where(r => r.PathAndQuery == "/api/emails").Select(Body).ToList();
            // One email per user: the publisher's first, then the recipient's.
            Assert.Equal(new[] { "U1", "U2" }, emails.Select(e => (string)e["UserIds"].Single()));
            var sent = emails[1];
            Assert.Equal("Ann shared a dossier", (string)sent["Subject"]);
            var html = (string)sent["Content"];
            Assert.Contains("Ann shared Sales &amp; Margin with you", html);
            // The recipient's name stays a placeholder token, HTML-escaped, for the server to fill
            // in.
            Assert.Contains("Hi {&amp;RecipientName}", html);
            // The email links to the server's app/publish page.
            Assert.Contains("href=\"" + f.Server.BaseUrl + "app/publish\"", html);
        }
    }
}
