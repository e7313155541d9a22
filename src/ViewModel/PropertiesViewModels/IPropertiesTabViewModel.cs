/*
 * Describes one properties tab. It is initialized, shows a caption and tab type, and can be shown
 * or hidden and enabled or disabled. It works on a selected object with its environment and
 * project, and it saves asynchronously, with OnSave returning a bool result.
 */
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Services;
using Workstation.ViewModel.Enums;
using System;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.PropertiesViewModels
{
    public interface IPropertiesTabViewModel
    {
        void Initialize();

        string Text { get; }
        TabControlSelection TabType { get; }
        bool IsVisible { get; set; }
        bool CanExecute { get; set; }

        IWorkstationObject SelectedObject { get; set; }
        EnvironmentDTO EnvironmentDto { get; set; }
        ProjectDTO ProjectDto { get; set; }

        Func<bool> OnClose { get; set; }

        Task<bool> OnSave();
    }
}
