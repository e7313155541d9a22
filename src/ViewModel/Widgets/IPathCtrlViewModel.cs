/*
 * Declares a path control view model that is set up through Initialize with the main view model
 * status and an optional FileDialogType, which defaults to FileDialogType.Default.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Workstation.ViewModel.Classes;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.Model.DTO;
using GalaSoft.MvvmLight.Messaging;

namespace Workstation.ViewModel.Widgets
{
    public interface IPathCtrlViewModel: IWorkstationViewModelBase
    {
        /// <summary>
        /// Initialize PathCtrlViewModel
        /// </summary>
        /// <param name="newStatus">The main mojito status</param>
        void Initialize(MainViewModelStatus newStatus, FileDialogType fileDialogType = FileDialogType.Default);
    }
}
