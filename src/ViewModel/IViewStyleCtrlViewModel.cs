/*
 * View style control view model, seeded from a MainViewModelStatus; ViewStyle is read-only here.
 */
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface IViewStyleCtrlViewModel : IWorkstationViewModelBase
    {
        ViewStyle ViewStyle { get; }

        void Initialize(MainViewModelStatus initialStatus);
    }
}
