/*
 * Navigation control view model whose only added member seeds it from a MainViewModelStatus.
 */
using GalaSoft.MvvmLight.Command;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface INavigationCtrlViewModel : IWorkstationViewModelBase
    {
        void Initialize(MainViewModelStatus initialStatus);
    }
}
