/*
 * Describes a plugin view model hosted in a window. It carries window, plugin and unique
 * identifiers and the environment, project and selected object it works on. It also holds an
 * OnClose callback that returns bool and a flag for ignoring the window close handler.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Domain;
using Workstation.ViewModel.WebBrowserBridges;

namespace Workstation.ViewModel.Interfaces
{
    public interface IPluginBrowserViewModel : IWindowServiceProvider
    {
        string WindowId { get; set; }
        EnvironmentDTO EnvironmentDto { get; set; }
        string PluginId { get; }

        IWorkstationObject SelectedObject { get; set; }

        ProjectDTO ProjectDto { get; }

        Func<bool> OnClose { get; set; }

        bool IgnoreWindowCloseHandler { get; }

        string UniqueId { get; }
    }
}
