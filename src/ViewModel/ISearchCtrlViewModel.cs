/*
 * Search box view model: seeded from a MainViewModelStatus, it holds keywords and SearchOptions
 * flags and exposes a focus command plus an IsFocused flag.
 */
using GalaSoft.MvvmLight.Command;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface ISearchCtrlViewModel : IWorkstationViewModelBase
    {
        void Initialize(MainViewModelStatus initialStatus);

        RelayCommand FocusCommand { get; }

        string SearchKeyWords { get; set; }

        SearchOptions SearchOptions { get; set; }

        bool IsFocused { get; set; }
    }
}
