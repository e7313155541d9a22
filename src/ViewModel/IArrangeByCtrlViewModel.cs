/*
 * Arrange-by control view model: initialized from a MainViewModelStatus, it then exposes the
 * current ArrangeBy as read-only.
 */
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface IArrangeByCtrlViewModel : IWorkstationViewModelBase
    {
        void Initialize(MainViewModelStatus initialStatus);

        ArrangeBy ArrangeBy {get;}
    }
}
