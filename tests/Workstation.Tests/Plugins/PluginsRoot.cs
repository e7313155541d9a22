using System;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;

namespace Workstation.Tests.Plugins
{
    /// <summary>
    /// A temporary plug-ins root in the program folder (the script PluginLoader builds names it relative to
    /// that folder), with the program's plugin_loader.js copied in.
    /// </summary>
    internal sealed class PluginsRoot : IDisposable
    {
        public string Name { get; } = "Plugins-" + Guid.NewGuid().ToString("N");
        public string Path => System.IO.Path.Combine(AssemblyUtilities.AssemblyDirectory, Name);
        public IMessenger Messenger { get; }
        public PluginManager Manager { get; private set; }

        public PluginsRoot(IMessenger messenger = null)
        {
            Messenger = messenger ?? new Messenger();
            Directory.CreateDirectory(Path);
            File.Copy(System.IO.Path.Combine(AssemblyUtilities.AssemblyDirectory, "Plugins", "plugin_loader.js"), System.IO.Path.Combine(Path, "plugin_loader.js"));
        }

        /// <summary>A plug-in folder: its json, its main.js and its en-US strings (files left out when null).</summary>
        public string Add(string folder, string json, string mainJs = null, string strings = null)
        {
            string dir = System.IO.Path.Combine(Path, folder);
            Directory.CreateDirectory(dir);
            File.WriteAllText(System.IO.Path.Combine(dir, "workstation.json"), json);
            if (mainJs != null) File.WriteAllText(System.IO.Path.Combine(dir, "main.js"), mainJs);
            if (strings != null)
            {
                // The program joins the folder and the resources path with Windows separators: it lists the
                // folder, then reads the file by the joined name. On Windows both lines write the same file.
                string resources = dir + Constants.PLUGIN_RESOURCES_PATH;
                Directory.CreateDirectory(resources);
                File.WriteAllText(System.IO.Path.Combine(resources, "strings.en-US.json"), strings);
                File.WriteAllText(resources + "strings.en-US.json", strings);
            }
            return dir;
        }

        public PluginManager Start()
        {
            var config = Mock.Of<IPluginConfiguration>(c => c.RootFolder == Name && c.ConfigFile == "workstation.json");
            var manager = new PluginManager(Messenger, Mock.Of<ILocalizedConstantsService>(), config, new PluginLoader(config), null);
            manager.Init(false);
            // The messenger holds its handlers weakly; in the program the locator keeps the manager.
            return Manager = manager;
        }

        /// <summary>Sends a plug-in command as a menu item does and waits for its answer (or its error).</summary>
        public Task<PluginCommandExecutionResponse> Run(string pluginId, string command)
        {
            var answer = new TaskCompletionSource<PluginCommandExecutionResponse>();
            Messenger.Send(new PluginCommandExecutionMessage(pluginId, null, command, r => answer.TrySetResult(r), ex => answer.TrySetException(ex)), pluginId);
            return WithTimeout(answer.Task);
        }

        public static async Task<T> WithTimeout<T>(Task<T> task)
        {
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(20))) != task)
            {
                throw new TimeoutException("No answer from the plug-in");
            }
            return await task;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
