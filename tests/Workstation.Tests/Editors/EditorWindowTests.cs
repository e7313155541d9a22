using System;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Tests.Support;
using Workstation.View.Services;
using Workstation.ViewModel;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Interfaces;
using Workstation_Integration;
using Xunit;

namespace Workstation.Tests.Editors
{
    /// <summary>F9, H1: the editors the program opens in their own windows (the Viz Builder, the HyperCards plug-in page).</summary>
    public class EditorWindowTests
    {
        [Fact]
        public void F9_VizBuilderGetsTheComponentsEditorAndStopsLoadingWhenItIsShown()
        {
            var onetier = new Mock<IOnetierSingleInstance>();
            var editor = new Mock<IDossierEditor>();
            var visualization = new Mock<IVisulizationEditor>().Object;
            onetier.Setup(o => o.CreateVisBuilderWindow(It.IsAny<IWorkstationApi>()))
                .Callback<IWorkstationApi>(api => api.SetDesktopEditor(editor.Object)).Returns(visualization);
            var vm = new VizBuilderViewModel(onetier.Object, EditorViewModels.Infrastructure());

            Assert.Same(visualization, vm.Initialize());
            Assert.True(vm.IsLoadingDesktopEditor);
            vm.UpdateBrowserStatus(false);
            vm.UpdateBrowserStatus(true);

            Assert.Same(editor.Object, vm.EditorAPI);
            Assert.False(vm.IsLoadingDesktopEditor);
        }

        /// <summary>
        /// HyperCardHelpers itself sizes the window from SystemParameters (WPF): this is the part below it, the
        /// HyperCards plug-in found by its folder in the plug-in root with the editorWindow the helper reads, and
        /// the helper's page address resolved on the dataset's server.
        /// </summary>
        [Fact]
        public void H1_HyperCardsPluginIsFoundWithItsEditorWindowAndPageOnTheDatasetsServer()
        {
            var root = Path.Combine(Path.GetTempPath(), "ws-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "HyperCards"));
            File.WriteAllText(Path.Combine(root, "HyperCards", "workstation.json"),
                "{\"name\":\"HyperCards\",\"contributions\":{\"windows\":[{\"key\":\"editorWindow\",\"isModal\":true,\"showMenus\":false}]}}");
            var config = new Mock<IPluginConfiguration>();
            config.SetupGet(c => c.RootFolder).Returns(root);
            config.SetupGet(c => c.ConfigFile).Returns("workstation.json");
            try
            {
                using (var srv = new RestSession())
                {
                    var package = new PluginLoader(config.Object).GetPluginPackages().Values.Single(p => p.Folder == "HyperCards");
                    var dataset = new RestDataset(srv.Project, new EVRELORObjectDTO { Id = "DS1", Name = "Orders" });
                    var message = new CreatePluginBrowserWindowMessage(package.Id, o => { })
                    {
                        SelectedObject = dataset,
                        AddressToOpen = new Uri("/local/Plugins/HyperCards/index.html", UriKind.Relative)
                    };

                    var window = package.Contributions.Windows.Single(w => w.Key == "editorWindow");
                    Assert.True(window.IsModal);
                    Assert.False(window.ShowMenus);
                    Assert.Equal(srv.Server.BaseUrl + "local/Plugins/HyperCards/index.html", message.AddressToOpen.AbsoluteUri);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
