/*
 * Base view model contract: a window id, plus unregistering from an ISimpleIoc container whose
 * argument defaults to null.
 */
using GalaSoft.MvvmLight.Ioc;

namespace Workstation.ViewModel
{
    public interface IWorkstationViewModelBase
    {
        string WindowId { get; set; }

        void Unregister<TViewModel>(ISimpleIoc ioc = null) where TViewModel : class;
    }
}
