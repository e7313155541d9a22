/*
 * Loads plug-in packages from a temporary PluginsRoot and runs their commands through the
 * program's plugin_loader.js and node. Each test writes plug-in folders with a workstation.json,
 * an optional main.js and strings, then starts a PluginManager on that root. Commands go out as
 * messenger messages and come back through success or error callbacks, with a 20-second limit on
 * each wait. The tests cover package and string loading, menu, smart folder, properties tab and
 * editor contributions, disabling a plug-in while the others keep running, a bad manifest, and
 * failing commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.i18N;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums.Plugin;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Infrastructures;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Utils.Plugin;
using Workstation.Tests.Support;
using Xunit;

namespace Workstation.Tests.Plugins
{
    /// <summary>Plug-ins loaded from a temporary plug-ins root and run through plugin_loader.js and node.</summary>
    public class PluginJobsTests
    {
        /// <summary>
        /// The main.js shared by the plug-ins. open returns a page URL with the plug-in name and
        /// object name (empty when none) and echoes the command. canOpen is true only for objects
        /// named "Sales". fails throws, nothing returns undefined, and _evict writes an "evicted"
        /// file in the plug-in folder, which the disabling test waits for.
        /// </summary>
        private const string Main = @"
exports.open = p => ({ url: 'page.html?name=' + encodeURIComponent(p.pluginName) + '&obj=' + (p.objName || ''), message: p.command });
exports.canOpen = p => p.objName === 'Sales';
exports.fails = () => { throw new Error('plug-in broke'); };
exports.nothing = () => {};
exports._evict = () => require('fs').writeFileSync(__dirname + '/evicted', '');";

        [Fact]
        public void LoadsEachPluginFolderWithItsJsonAndStrings()
        {
            using (var root = new PluginsRoot())
            {
                // The third argument is the strings file, read for the en-US locale used below.
                root.Add("hello", @"{ ""name"": ""Hello"", ""version"": ""1.2"" }", Main, @"{ ""strings"": [ { ""key"": ""Title"", ""value"": ""Hello there"" } ] }");
                // A folder without a workstation.json must not become a package, so exactly one
                // package is expected.
                Directory.CreateDirectory(Path.Combine(root.Path, "no-json"));

                var manager = root.Start();

                var package = manager.AvailablePackages.Values.Single();
                Assert.Equal(new[] { "Hello", "1.2", "hello" }, new[] { package.Name, package.Version, package.Folder });
                // The lookup is by folder name, and "HELLO" finding "hello" shows it ignores case.
                Assert.Same(package, manager.FindPluginByFolderName("HELLO"));

                // Its strings are merged into the localisation under the package id.
                var resources = new Mock<ILocalizedResources>();
                // The display locale is en-US, so the strings.en-US.json written by Add is the
                // file that gets read.
                var localization = new LocalizedConstantsService(Mock.Of<IGlobalizationService>(g => g.DisplayLocale == new CultureInfo("en-US")), null, null);
                localization.ResetResources(resources.Object);
                localization.LoadPluginStringResources(manager);
                // Keys are the package id joined directly to the plug-in's own key, so two
                // plug-ins can both define "Title".
                resources.Verify(r => r.AddResource(package.Id + "Title", "Hello there"));
            }
        }

        [Fact]
        public async Task MenuCommandRunsThePluginsMainJs()
        {
            using (var root = new PluginsRoot())
            {
                root.Add("hello", @"{ ""name"": ""Hello"", ""contributions"": { ""menus"": { ""items"": [ { ""key"": ""m1"", ""command"": ""open"" } ] } } }", Main);
                var manager = root.Start();
                var menu = manager.GetMenuData().Single();

                var response = await root.Run(menu.PackageId, menu.Command);

                Assert.Equal("open", response.Message);
                Assert.Equal("local://" + root.Name.ToLower() + "/hello/page.html?name=Hello&obj=", response.Uri.ToString());
            }
        }

        [WindowsFact("PluginSmartFolderDTO has a System.Windows.Media.Color, which Mono cannot load.")]
        public async Task SmartFolderFromTheJsonResolvesItsPage()
        {
            using (var root = new PluginsRoot())
            {
                string dir = root.Add("hello", @"{ ""name"": ""Hello"", ""contributions"": { ""smartFolders"": { ""items"": [
                    { ""key"": ""f1"", ""displayName"": ""Reports"", ""command"": ""open"", ""icon"": ""f.png"", ""location"": { ""section"": ""Manage"", ""index"": 1 } } ] } } }", Main);
                var manager = root.Start();

                var folder = manager.GetSmartFolderDTOs().Single();
                Assert.Equal(manager.FindPluginByFolderName("hello").Id, folder.PackageId);
                Assert.Equal((PluginSmartFolderSection.Manage, 1), (folder.Location.Section, folder.Location.Index));
                // The icon path is the full plug-in folder joined by plain concatenation to the
                // images path and the file name from the JSON.
                Assert.Equal(Path.GetFullPath(dir) + Constants.PLUGIN_IMAGES_PATH + "f.png", folder.Icon);

                var response = await root.Run(folder.PackageId, folder.Command);
                Assert.Contains("/hello/page.html", response.Uri.ToString());
            }
        }

        /// <summary>
        /// The properties tab is declared for Dossier objects only.
        /// </summary>
        private const string TabJson = @"{ ""name"": ""Hello"", ""contributions"": { ""properties"": { ""items"": [
            { ""key"": ""t1"", ""command"": ""open"", ""objectTypes"": ""Dossier"" } ] } } }";

        [WindowsFact("PropertiesTabViewModel and WidgetCollectionDataItem hold WPF types, which Mono cannot load.")]
        public void PropertiesTabOfItsObjectTypeOpensItsPage()
        {
            // The tab sends through the default messenger, as in the program.
            using (var root = new PluginsRoot(GalaSoft.MvvmLight.Messaging.Messenger.Default))
            {
                root.Add("hello", TabJson, Main);
                var manager = root.Start();

                // A Dataset gets no tab, while a Dossier gets exactly one.
                Assert.Empty(manager.GetPropertiesTabs(new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>(), ClientObjectType.Dataset, "w1"));
                var tab = (PluginPropertiesTabViewModel)manager.GetPropertiesTabs(new List<WidgetCollectionDataItem<IPropertiesTabViewModel>>(), ClientObjectType.Dossier, "w1").Single().DataItem;
                // Initialize runs the tab's command, and the address arrives later from node, so
                // the test polls for it for up to 20 seconds.
                tab.Initialize();

                Assert.True(SpinWait.SpinUntil(() => tab.Address != null, TimeSpan.FromSeconds(20)));
                Assert.Equal("local://" + root.Name.ToLower() + "/hello/page.html?name=Hello&obj=", tab.Address.ToString());
            }
        }

        /// <summary>
        /// The editor points at the menu item "edit", whose canExecute command canOpen lets the
        /// plug-in decide per object.
        /// </summary>
        private const string EditorJson = @"{ ""name"": ""Hello"", ""contributions"": {
            ""menus"": { ""items"": [ { ""key"": ""edit"", ""command"": ""open"", ""canExecute"": ""canOpen"" } ] },
            ""objectEditors"": [ { ""objectType"": ""Dossier"", ""item"": ""edit"" } ] } }";

        /// <summary>As ObjectsBrowsingViewModel.NavigationCommand finds the editor and its menu item for a double-clicked object.</summary>
        private static PluginMenuItemDTO EditorMenu(PluginManager manager, ClientObjectType type)
        {
            manager.GetMenuData().ToList(); // the main window's menus are built first
            // Single throws unless exactly one editor matches the plug-in object type mapped from
            // the client type.
            var editor = manager.GetObjectEditorDTOs().Single(e => e.ObjectType == type.GetPluginObjectType());
            return manager.GetMenuItemDTO(editor.PackageId, editor.Item);
        }

        [Fact]
        public async Task PluginDecidesWhichObjectsItsEditorOpens()
        {
            using (var root = new PluginsRoot())
            {
                root.Add("hello", EditorJson, Main);
                var menu = EditorMenu(root.Start(), ClientObjectType.Dossier);

                // canOpen compares the object name with "Sales", so "Sales" gives true and "Other"
                // gives false.
                Assert.True(await PluginsRoot.WithTimeout(Mock.Of<IWorkstationObject>(o => o.Name == "Sales").CanDoubleClickExecute(menu, root.Messenger, "w1")));
                Assert.False(await PluginsRoot.WithTimeout(Mock.Of<IWorkstationObject>(o => o.Name == "Other").CanDoubleClickExecute(menu, root.Messenger, "w1")));
            }
        }

        [WindowsFact("CreatePluginBrowserWindowMessage reads WPF SystemParameters, which Mono cannot load.")]
        public async Task DoubleClickOpensTheObjectInThePluginsEditorWindow()
        {
            using (var root = new PluginsRoot())
            {
                root.Add("hello", EditorJson, Main);
                var menu = EditorMenu(root.Start(), ClientObjectType.Dossier);
                var opened = new TaskCompletionSource<CreatePluginBrowserWindowMessage>();
                // The window message is caught through the messenger; TrySetResult ignores any
                // repeat.
                root.Messenger.Register<CreatePluginBrowserWindowMessage>(this, m => opened.TrySetResult(m));
                var dossier = Mock.Of<IWorkstationObject>(o => o.Name == "Sales");

                dossier.OpenIWorkstationObjectWithPlugin(menu, root.Messenger, "w1", null);

                var message = await PluginsRoot.WithTimeout(opened.Task);
                Assert.Same(dossier, message.SelectedObject);
                // This time open receives the object name, so obj=Sales ends the URL.
                Assert.Equal("local://" + root.Name.ToLower() + "/hello/page.html?name=Hello&obj=Sales", message.AddressToOpen.ToString());
            }
        }

        [Fact]
        public async Task DisablingOnePluginEvictsItAndLeavesTheOthersRunning()
        {
            using (var root = new PluginsRoot())
            {
                // Only A contributes a menu, so once A is disabled the menu list must be empty.
                string a = root.Add("a", @"{ ""name"": ""A"", ""contributions"": { ""menus"": { ""items"": [ { ""key"": ""m"", ""command"": ""open"" } ] } } }", Main);
                root.Add("b", @"{ ""name"": ""B"" }", Main);
                var manager = root.Start();
                string idA = manager.FindPluginByFolderName("a").Id, idB = manager.FindPluginByFolderName("b").Id;

                manager.EnablePlugin(idA, false);

                Assert.False(manager.IsEnabled(idA));
                Assert.Empty(manager.GetMenuData());
                // The "evicted" file in A's folder shows that A's loaded code was unloaded, and
                // the wait is capped at 20 seconds.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(a, "evicted")), TimeSpan.FromSeconds(20)));
                // B, loaded from the same main.js, still answers while A is off.
                Assert.Contains("name=B", (await root.Run(idB, "open")).Uri.ToString());

                // Turning A back on must make its commands answer again.
                manager.EnablePlugin(idA, true);

                Assert.True(manager.IsEnabled(idA));
                Assert.Contains("name=A", (await root.Run(idA, "open")).Uri.ToString());
            }
        }

        [Fact]
        public void PackageWithABadJsonIsSkippedAndTheOthersLoad()
        {
            using (var root = new PluginsRoot())
            {
                // A truncated manifest fails to parse; that package is skipped and the rest of the
                // loading goes on.
                root.Add("bad", @"{ ""name"": ""Bad"", ");
                root.Add("good", @"{ ""name"": ""Good"" }", Main);

                Assert.Equal("Good", root.Start().AvailablePackages.Values.Single().Name);
            }
        }

        /// <summary>
        /// Three ways a command can fail. fails throws inside the plug-in. missing names no
        /// exported handler. nothing returns undefined, which is not an accepted result.
        /// </summary>
        [Theory]
        [InlineData("fails", "plug-in broke")]
        [InlineData("missing", "no handler for the command 'missing'")]
        [InlineData("nothing", "Unexpected result type")]
        public async Task CommandThatFailsInThePluginReachesTheErrorCallback(string command, string error)
        {
            using (var root = new PluginsRoot())
            {
                root.Add("hello", @"{ ""name"": ""Hello"" }", Main);
                var manager = root.Start();

                // Any exception type is accepted, so only the message reaching the error callback
                // is checked.
                var ex = await Assert.ThrowsAnyAsync<Exception>(() => root.Run(manager.FindPluginByFolderName("hello").Id, command));

                Assert.Contains(error, ex.Message);
            }
        }
    }
}
