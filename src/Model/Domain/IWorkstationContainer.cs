/*
 * Tree container: Children is a settable plain List, which raises no change events itself, so
 * RaiseChildrenPropertyChanged sits beside it; nested containers are kept in an
 * ObservableCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Workstation.Model.Domain
{
    public interface IWorkstationContainer : IWorkstationObject, ISortableObject
    {
        List<IWorkstationObject> Children { get; set;  }
        
        ObservableCollection<IWorkstationContainer> ChildrenContainers { get; }

        void RaiseChildrenPropertyChanged();
    }
}
