/*
 * Tests saving a dossier's binary through EditingDossierService, both to the server (for an object
 * in a folder) and to a local .evrelor file, and then the faults of EVRELORFileService on its own.
 * The binary is passed around as base64 text: the server receives it as the "model" field, while
 * the local file holds the decoded bytes. Recent files live in a mocked settings property that
 * keeps what is assigned to it. A successful local save must add its file there, and the failing
 * calls must add none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Services.Local;
using Workstation.Tests.Support;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>Saving a dossier's binary to the server and to a local .evrelor file; the file service's faults.</summary>
    public class DossierFileTests : IDisposable
    {
        /// <summary>
        /// A unique temporary folder per test instance. Dispose deletes it recursively, so files
        /// from one test never meet another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ws-editors-" + Guid.NewGuid().ToString("N"));
        private readonly Mock<ISettings> _settings = new Mock<ISettings>();
        private readonly EVRELORFileService _files;

        public DossierFileTests()
        {
            Directory.CreateDirectory(_folder);
            // SetupProperty makes RecentFiles keep assigned values, starting from an empty list,
            // so additions can be read back.
            _settings.SetupProperty(s => s.RecentFiles, new List<ILocalFileInfo>());
            _files = new EVRELORFileService(_settings.Object);
            // The file service and the helpers read program texts through the static constants
            // service. It must be set before they run.
            EditorViewModels.UseProgramTexts();
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task SaveDossierBinaryToTheServerAndToALocalFile()
        {
            using (var srv = new RestSession())
            {
                // The reply to the dashboard creation gives the saved dossier its new id NEW1.
                srv.Server.On("POST /api/dashboards/", 200, "{\"id\":\"NEW1\",\"name\":\"Q3\",\"type\":55}");
                var service = new EditingDossierService(srv.Actions, _files);
                var folder = new RestFolder(srv.Project, new FolderDTO { Id = "F1", Name = "Shared" });
                // Builds a not-yet-saved dossier that belongs to folder F1, so saving it creates
                // it there.
                var serverDossier = EVRELORDataObjectHelperCreate(folder, "Q3");
                var localDossier = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), Path.Combine(_folder, "Q3.evrelor"));

                var saved = await service.SaveDossierBinary(serverDossier, Base64("dossier v2"));
                var savedFile = await service.SaveDossierBinary(localDossier, Base64("dossier v2"));

                Assert.Equal("NEW1", saved.Id);
                // Single() also shows that the local save sent no request.
                var body = JObject.Parse(srv.Server.Requests.Single().Body);
                Assert.Equal("F1", (string)body["folderId"]);
                Assert.Equal("Q3", (string)body["name"]);
                Assert.Equal(Base64("dossier v2"), (string)body["model"]);
                // The file holds the decoded bytes, "dossier v2", not the base64 text.
                Assert.Equal("dossier v2", File.ReadAllText(localDossier.Location));
                // Reading the file back re-encodes it to the same base64 string.
                Assert.Equal(Base64("dossier v2"), await _files.GetBinaryString(localDossier.Location));
                Assert.Contains(_settings.Object.RecentFiles, f => f.Location == ((ILocalFileInfo)savedFile).Location);
            }
        }

        private static IWorkstationObject EVRELORDataObjectHelperCreate(RestFolder folder, string name)
            => Model.Services.RestServer.EVRELORDataObjectHelper.CreateDossier(folder, name);

        [Fact]
        public async Task LocalFileFaults_ExistingFileKeptWithoutOverwrite_MissingFileAndBadBinaryThrow()
        {
            var path = Path.Combine(_folder, "kept.evrelor");
            File.WriteAllText(path, "original");

            // With overwrite set to false and the file already present, the save returns null and
            // leaves the old content.
            Assert.Null(await _files.SaveBinaryString(path, Base64("other"), overwrite: false));
            Assert.Equal("original", File.ReadAllText(path));
            await Assert.ThrowsAsync<FileNotFoundException>(() => _files.GetBinaryString(Path.Combine(_folder, "missing.evrelor")));
            // Invalid base64 throws FormatException even when overwriting is allowed.
            await Assert.ThrowsAsync<FormatException>(() => _files.SaveBinaryString(path, "not base64!", overwrite: true));
            // None of the failed or refused calls above may add a recent file.
            Assert.Empty(_settings.Object.RecentFiles);
        }
    }
}
