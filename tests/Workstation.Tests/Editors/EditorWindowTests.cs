/*
 * Tests editors that run in their own windows. The Viz Builder view model must return the
 * visualization window the component creates and take the editor that the component hands back.
 * The HyperCards plug-in must declare a modal editor window without menus, and the page opened for
 * a dataset must be addressed on that dataset's server. The plug-in test works through a temporary
 * plug-ins folder and a RestSession, building the window message directly.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Tests.Plugins;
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
    /// <summary>The editors the program opens in their own windows (the Viz Builder, the HyperCards plug-in page).</summary>
    public class EditorWindowTests
    {
        [Fact]
        public void VizBuilderGetsTheComponentsEditorAndStopsLoadingWhenItIsShown()
        {
            var onetier = new Mock<IOnetierSingleInstance>();
            var editor = new Mock<IDossierEditor>();
            var visualization = new Mock<IVisulizationEditor>().Object;
            // The callback stands in for the component calling SetDesktopEditor while its window
            // is being created.
            onetier.Setup(o => o.CreateVisBuilderWindow(It.IsAny<IWorkstationApi>()))
                .Callback<IWorkstationApi>(api => api.SetDesktopEditor(editor.Object)).Returns(visualization);
            var vm = new VizBuilderViewModel(onetier.Object, EditorViewModels.Infrastructure());

            Assert.Same(visualization, vm.Initialize());
            // The view model counts as loading until the browser reports a status.
            Assert.True(vm.IsLoadingDesktopEditor);
            vm.UpdateBrowserStatus(false);
            // False and then true is the order the test uses; after it, loading must be over.
            vm.UpdateBrowserStatus(true);

            Assert.Same(editor.Object, vm.EditorAPI);
            Assert.False(vm.IsLoadingDesktopEditor);
        }

        /// <summary>What HyperCardHelpers opens for a dataset. Mono can't run the helper (its method names WPF's SystemParameters),
        /// so the test makes its calls: the plug-in by its folder, the editorWindow it declares, the window message for the dataset.</summary>
        [Fact]
        public void HyperCardsPluginIsFoundWithItsEditorWindowAndPageOnTheDatasetsServer()
        {
            using (var plugins = new PluginsRoot())
            using (var srv = new RestSession())
            {
                // The manifest declares one window under the key editorWindow, which is modal and
                // shows no menus.
                plugins.Add("HyperCards", "{\"name\":\"HyperCards\",\"contributions\":{\"windows\":[{\"key\":\"editorWindow\",\"isModal\":true,\"showMenus\":false}]}}");
                var package = plugins.Start().FindPluginByFolderName("HyperCards");
                var dataset = new RestDataset(srv.Project, new EVRELORObjectDTO { Id = "DS1", Name = "Orders" });
                // The message's callback does nothing. Only the address built for the selected
                // dataset is checked.
                var message = new CreatePluginBrowserWindowMessage(package.Id, o => { })
                {
                    SelectedObject = dataset,
                    AddressToOpen = new Uri("/local/Plugins/HyperCards/index.html", UriKind.Relative)
                };

                var window = package.Contributions.Windows.Single(w => w.Key == "editorWindow");
                Assert.True(window.IsModal);
                Assert.False(window.ShowMenus);
                // The relative page address comes back absolute, on the base URL of the dataset's
                // server.
                Assert.Equal(srv.Server.BaseUrl + "local/Plugins/HyperCards/index.html", message.AddressToOpen.AbsoluteUri);
            }
        }
    }
}
