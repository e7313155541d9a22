/*
 * Creates a WorkStationWindowBase view chosen by the type argument T.
 */
using Workstation.ViewModel;

namespace Workstation.View.Services
{
    public interface IViewFactory
    {
        WorkStationWindowBase CreateView<T>() ;
    }
}
