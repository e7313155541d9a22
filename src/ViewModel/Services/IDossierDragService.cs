using System.Collections.Generic;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Provides methods to drag / drop objets and files into the dossiers
    /// </summary>
    public interface IDossierDragService
    {
        /// <summary>
        /// Generates the drag data
        /// </summary>
        /// <param name="selectedObjects">The selected objects.</param>
        /// <param name="dragInfo">The drag information.</param>
        /// <returns></returns>
        DataObject GenerateDragData(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedObjects, IDragInfo dragInfo);

        /// <summary>
        /// Determines whether this instance [can drag] the specified selected objects.
        /// </summary>
        /// <param name="selectedObjects">The selected objects.</param>
        /// <param name="dragInfo">The drag information.</param>
        /// <returns></returns>
        bool CanDrag(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedObjects, IDragInfo dragInfo);

        /// <summary>
        /// Performs the drag over.
        /// </summary>
        /// <param name="dropInfo">The drop information.</param>
        /// <returns></returns>
        bool PerformDragOver(IDropInfo dropInfo);

        /// <summary>
        /// Performs the drop.
        /// </summary>
        /// <param name="dropInfo">The drop information.</param>
        /// <param name="windowID">Window Id if it has the target object</param>
        void PerformDrop(IDropInfo dropInfo, string windowID);
    }
}
