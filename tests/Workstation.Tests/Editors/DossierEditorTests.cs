using System;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Operations;
using Workstation_Integration;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Workstation.Tests.Editors
{
    public class DossierEditorTests
    {
        [Fact]
        public async Task F2_PauseModeDossierOpensLiveWithoutData()
        {
            using (var srv = new EditorsServer())
            {
                srv.Server.On("POST /api/documents/D1/instances", 200, "{\"mid\":\"I1\"}");
                srv.Server.On("GET /api/dossiers/D1/instances/I1", 200, "{\"mid\":\"I1\",\"n\":\"Sales\"}");
                var onetier = new Mock<IOnetierSingleInstance>();
                var editor = new Mock<IDossierEditor>();
                var rendered = new TaskCompletionSource<string>();
                editor.Setup(e => e.ReloadWindow(It.IsAny<string>(), true)).Callback<string, bool>((d, j) => rendered.TrySetResult(d));
                onetier.Setup(o => o.CreateLiveDossierWindow(It.IsAny<IWorkstationDossierApi>(), It.IsAny<IDossierRestApi>(), It.IsAny<string>(), It.IsAny<DossierEditorStatus>()))
                    .Returns(editor.Object);
                var vm = EditorViewModels.Dossier(srv, onetier.Object);
                var dossier = new RestDossier(srv.Project, new EVRELORObjectDTO { Id = "D1", Name = "Sales" });

                Assert.Same(editor.Object, vm.Initialize(dossier, null, new[] { srv.Environment }, true, null, DossierEditorStatus.Paused));
                vm.SetDesktopEditor(editor.Object);
                vm.UpdateBrowserStatus(false);

                Assert.Contains("\"n\":\"Sales\"", await rendered.Task.TimeoutAfter());
                var requests = srv.Server.Requests.ToList();
                Assert.Equal("{\"pauseMode\":true}", requests[0].Body);
                Assert.Contains("excludeData=true", requests[1].PathAndQuery);
                Assert.Equal("P1", requests[0].Headers["X-EVRELOR-ProjectID"]);
            }
        }
    }
}
