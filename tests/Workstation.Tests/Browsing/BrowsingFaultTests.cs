/*
 * Checks how the REST actions and the publish service turn server failures and ACL changes into
 * results and exceptions. Each test builds its own RestSession, sets the reply for the routes it
 * uses, calls an action, and then reads the exception type or message and the requests that were
 * recorded. The constructor points the static Constants texts at the session's mock, so messages
 * built from those texts come from the test's setup. Dispose releases the session after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Exceptions;
using Workstation.Model.Services.RestServer;
using Workstation.Tests.Support;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Xunit;

namespace Workstation.Tests.Browsing
{
    /// <summary>The fault branches the browsing jobs rest on: server errors, partial failures, ACL deltas.</summary>
    public class BrowsingFaultTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so no session is shared between tests.
        /// </summary>
        private readonly RestSession f = new RestSession();

        // The program's constants read their texts through the static service.
        public BrowsingFaultTests() => Workstation.Utils.Constants.LocalizedConstantsService = f.Texts.Object;

        public void Dispose() => f.Dispose();

        /// <summary>
        /// Builds an error body with code ERR001, the given message and the numeric iServerCode;
        /// the message goes in unescaped, so it must not contain quotes.
        /// </summary>
        private static string Error(int iServerCode, string message = "failed") =>
            "{\"code\":\"ERR001\",\"message\":\"" + message + "\",\"iServerCode\":" + iServerCode + "}";

        private EVRELORObjectDTO Dto(string id) => new EVRELORObjectDTO { Id = id, Name = "Obj " + id, Type = ObjectType.DocumentDefinition, Subtype = ObjectSubtype.ReportWritingDocument };

        private static readonly FolderDTO Target = new FolderDTO { Id = "F2", Type = ObjectType.Folder };

        /// <summary>
        /// Each row gives the job before its comma, the route that answers with the error, the
        /// error body and the exception type the action must throw.
        /// </summary>
        public static IEnumerable<object[]> ServerErrors => new[]
        {
            new object[] { "delete, object gone", "DELETE /api/objects/D1", Error(-2147216373), typeof(FileNotFoundException) },
            new object[] { "move, bad object id", "PUT /api/objects/D1", Error(-1, "Invalid object ID "), typeof(DirectoryNotFoundException) },
            new object[] { "new folder, parent not a folder", "POST /api/folders", Error(-2147010107), typeof(DirectoryNotFoundException) },
            new object[] { "new folder, other error", "POST /api/folders", Error(-1, "name taken"), typeof(IOException) },
            new object[] { "download, dossier gone", "GET /api/dashboards/D1", Error(-2147216373), typeof(FileNotFoundException) },
        };

        [Theory]
        [MemberData(nameof(ServerErrors))]
        public async Task ServerErrorsBecomeTheFileLikeExceptionsTheCallersShow(string job, string route, string body, Type expected)
        {
            f.Server.On(route, 400, body);
            Func<Task> call;
            // Only the text before the first comma picks the action; any job not matched, here
            // download, falls to GetDashboardBinary.
            switch (job.Split(',')[0])
            {
                case "delete": call = () => f.Actions.DeleteEVRELORObject(f.Env, f.Project.ProjectDTO, Dto("D1")); break;
                case "move": call = () => f.Actions.MoveEVRELORObject(f.Env, f.Project.ProjectDTO, Target, Dto("D1")); break;
                case "new folder": call = () => f.Actions.CreateNewFolder(f.Env, f.Project.ProjectDTO, Target, "Plans", null); break;
                default: call = () => f.Actions.GetDashboardBinary(f.Env, f.Project.ProjectDTO, "D1"); break;
            }

            var ex = await Record.ExceptionAsync(call);

            Assert.IsType(expected, ex);
            // For the generic folder error, the message joins the server's message with the folder
            // type and the new name: name taken Folder:Plans.
            if (expected == typeof(IOException)) Assert.Equal("name taken Folder:Plans", ex.Message);
        }

        [Fact]
        public async Task DownloadWithoutBinaryDataFails()
        {
            f.Server.On("GET /api/dashboards/D1", 200, "{}");
            // A 200 reply with an empty object has no binary data, so the action throws with the
            // CANNOT_GETBINARY_WHILE_DISCONNECTED text.
            f.Texts.Setup(t => t.CANNOT_GETBINARY_WHILE_DISCONNECTED).Returns("no binary");

            var ex = await Record.ExceptionAsync(() => f.Actions.GetDashboardBinary(f.Env, f.Project.ProjectDTO, "D1"));

            Assert.Equal("no binary", ex.Message);
        }

        /// <summary>
        /// The first two rows expect a null result and no exception; only the third, the second
        /// error code with another message, must surface as WorkstationWebException.
        /// </summary>
        [Theory]
        [InlineData(-2147213459, "x", false)]
        [InlineData(-2147467259, "Personal view not found, this object is not currently published", false)]
        [InlineData(-2147467259, "other", true)]
        public async Task PublishInformationOfAnUnpublishedObjectIsEmpty(int iServerCode, string message, bool throws)
        {
            f.Server.On("GET /api/library/D1", 404, Error(iServerCode, message));

            var ex = await Record.ExceptionAsync(async () => Assert.Null(await f.Actions.GetPublishInformation(f.Env, f.Project.ProjectDTO, "D1")));

            Assert.Equal(throws, ex is WorkstationWebException);
        }

        [Fact]
        public async Task PublishInformationReadsItsOwnerAndAuthorLists()
        {
            f.Server.On("GET /api/library/D1", 200, "{\"id\":\"D1\",\"owner\":[{\"id\":\"U1\",\"name\":\"Ann\"}],\"author\":[{\"id\":\"U2\",\"name\":\"Bo\"}]}");

            var info = await f.Actions.GetPublishInformation(f.Env, f.Project.ProjectDTO, "D1");

            // Owner and author each come back as a list holding one UserDTO, read from the JSON
            // arrays by id.
            Assert.Equal("U1", Assert.IsType<UserDTO>(Assert.Single(info.Owner)).Id);
            Assert.Equal("U2", Assert.IsType<UserDTO>(Assert.Single(info.Author)).Id);
        }

        [Fact]
        public async Task PublishingSeveralDossiersReportsOnlyTheFailedOne()
        {
            // The reply depends on the request body: the request naming D2 fails with status 500
            // and the quota message, and any other request gets 204.
            f.Server.On("POST /api/library", r => r.Body.Contains("\"D2\"")
                ? new LocalServer.Reply { Status = 500, Body = Error(-1, "quota") }
                : new LocalServer.Reply { Status = 204 });
            // PUBLISH_FAILED is a format taking the object's name and then the error message,
            // which gives Obj D2: quota.
            f.Texts.Setup(t => t.PUBLISH_FAILED).Returns("{0}: {1}");
            var dossiers = new List<RestObject> { Dto("D1").Create(f.Project), Dto("D2").Create(f.Project) };
            var service = new PublishDossierService(new Messenger(), new Mock<IEditingDossierService>().Object, f.Actions, f.Texts.Object, new Mock<ICertifyRestObjectService>().Object);

            var ex = await Assert.ThrowsAsync<AggregateException>(() => service.Publish(dossiers, new List<IOwner> { new RecipientDTO("U1", "Ann") }));

            Assert.Equal("Obj D2: quota", Assert.Single(ex.InnerExceptions).Message);
            // Both publish requests are sent even though one fails, and only the failure is
            // collected into the AggregateException.
            Assert.Equal(2, f.Server.Requests.Count(r => r.Method == "POST"));
        }

        [Fact]
        public async Task AnUnchangedAclSendsNothing()
        {
            // The same trustee with the same rights on both sides gives no change, so the action
            // throws UpdateNoChangeException without sending any request.
            var acl = new[] { new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.Read } }.ToACLDataObjects();

            await Assert.ThrowsAsync<UpdateNoChangeException>(() =>
                f.Actions.UpdateEVRELORObjectACL(f.Env, f.Project.ProjectDTO, Dto("D1"), acl, new[] { new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.Read } }.ToACLDataObjects()));
            Assert.Empty(f.Server.Requests);
        }

        [Fact]
        public async Task PropagatingAnAclReplacesTheWholeListForTheObjectAndItsChildren()
        {
            f.Server.On("PUT /api/objects/D1", 200, "{\"id\":\"D1\",\"type\":55}");
            var original = new[] { new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.Read } };
            var final = new[] { new AccessControlListDTO { TrusteeId = "A", Rights = AccessPermission.Read }, new AccessControlListDTO { TrusteeId = "B", Rights = AccessPermission.Browse } };

            await f.Actions.UpdateEVRELORObjectACL(f.Env, f.Project.ProjectDTO, Dto("D1"), original.ToACLDataObjects(), final.ToACLDataObjects(), true);

            var body = JObject.Parse(f.Last("PUT").Body);
            var ops = body["acl"].Select(o => (string)o["op"] + " " + (string)o["trustee"] + " " + (bool)o["propagateToChildren"]);
            // With propagation, each trustee in the final list is sent as REPLACE twice, first
            // with propagateToChildren true and then false, and the unchanged trustee A is sent
            // along with the added B.
            Assert.Equal(new[] { "REPLACE A True", "REPLACE B True", "REPLACE A False", "REPLACE B False" }, ops);
            Assert.True((bool)body["propagateACLToChildren"]);
        }
    }
}
