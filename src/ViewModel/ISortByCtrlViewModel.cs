/*
 * Sort control view model: seeded from a MainViewModelStatus, it holds the SortBy key, with
 * direction as a separate IsAscending flag.
 */
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface ISortByCtrlViewModel : IWorkstationViewModelBase
    {
        bool IsAscending { get; set; }

        SortBy SortBy { get; set; }

        void Initialize(MainViewModelStatus initialStatus);
    }
}
