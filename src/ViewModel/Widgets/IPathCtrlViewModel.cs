using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Practices.ServiceLocation;
using Workstation.ViewModel.Classes;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Rest.Interfaces;
using Workstation.ServiceModel.Dispatch;
using Workstation.Model.DTO;
using Workstation.UIInfrastructure.Services;
using GalaSoft.MvvmLight.Messaging;
using Workstation.UIInfrastructure.Views;

namespace Workstation.ViewModel.Widgets
{
    /// <summary>
    /// Breadcrumb path control for browsing and file dialogs.
    /// </summary>
    public interface IPathCtrlViewModel: IWorkstationViewModelBase
    {
        /// <summary>
        /// Initialize PathCtrlViewModel
        /// </summary>
        /// <param name="newStatus">The main mojito status</param>
        void Initialize(MainViewModelStatus newStatus, FileDialogType fileDialogType = FileDialogType.Default);
    }
}
