/*
 * Supports dragging browsing items and dropping them on folders to move them, built on the
 * GongSolutions drag-and-drop interfaces. GenerateDragData stores the selected non-editing items
 * as a List<IWorkstationObject> for drops inside the app. For items that can be inserted into a
 * dossier, can be changed, or are personal folders, it also adds a JSON payload under the FileDrop
 * and Text formats. PerformDragOver and PerformDrop both read that list back, keep only
 * RestObjects and check the target with DragDropDataIsValid. The drop then starts the move through
 * the browsing service without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Classes;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.View.Widgets;
using GongSolutions.Wpf.DragDrop;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Extensions;
using Workstation.Utils;

namespace Workstation.ViewModel.Services.Operations
{
    public class DossierDragService : IDossierDragService
    {
        private readonly IBrowsingRestObjectService _browsingRestObjectService;

        /// <summary>
        /// Used only to build the DraggedDataConverter for the JSON payload.
        /// </summary>
        private IEnvironmentService _environmentService;


        public DossierDragService(IBrowsingRestObjectService browsingRestObjectService, IEnvironmentService environmentService)
        {
            _browsingRestObjectService = browsingRestObjectService;
            _environmentService = environmentService;
        }

        /// <summary>
        /// When CanDrag fails, an empty DataObject is returned and dragInfo is left unchanged.
        /// </summary>
        public DataObject GenerateDragData(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedObjects,
             IDragInfo dragInfo)
        {
            var dataObject = new DataObject();

            List<IWorkstationObject> list;
            if (!CanDrag(selectedObjects, out list))
                return dataObject;

            //// Send all backing items as data
            dataObject.SetData(list);

            // The JSON payload covers only this subset, while the full list stored above stays
            // available for in-app drops.
            var filteredList = list.Where(p => p.CanBeInsertedToLiveDossier()
            || p.CanBeInsertedToLocalDossier() || p.AreChangesSupported() || p.WorkstationObjectType == ClientObjectType.MyPersonalObjectsFolder)
                .ToList();

            if (filteredList.Count > 0)
            {
                // The multiple drag info is json-serialized, stored as data in
                // an instance of DataObject, and provided as the data to dragInfo.
                var strData = JsonConvert.SerializeObject(filteredList, new DraggedDataConverter(_environmentService));
                // FileDrop gets both strings, a new GUID and the JSON, while Text gets only the
                // GUID.
                var dragData = new[] { Guid.NewGuid().ToString(), strData };
                dataObject.SetData(System.Windows.DataFormats.FileDrop, dragData);
                dataObject.SetData(System.Windows.DataFormats.Text, dragData[0]);
                dragInfo.Data = dataObject;
                dragInfo.DataObject = dataObject;
                dragInfo.Effects = System.Windows.DragDropEffects.Move;
            }
            return dataObject;
        }

        /// <summary>
        /// Returns true only when at least one RestObject is dragged and the target passes
        /// validation, and only then sets the custom highlight adorner.
        /// </summary>
        public bool PerformDragOver(IDropInfo dropInfo)
        {
            var droppedObjects = ExtractDroppedObjects(dropInfo);
            if (droppedObjects.Count == 0)
                return false;
            var dropTarget = ExtractDropTarget(dropInfo);

            if (DragDropDataIsValid(dropTarget, droppedObjects))
            {
                dropInfo.DropTargetAdorner = typeof(CustomDropTargetHighlightAdorner);
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
                return true;
            }
            
            return false;
        }

        public void PerformDrop(IDropInfo dropInfo, string windowID)
        {
            if (dropInfo == null || dropInfo.Data == null)
                return;
            var droppedObjects = ExtractDroppedObjects(dropInfo);
            if (droppedObjects.Count == 0)
                return;

            var dropTarget = ExtractDropTarget(dropInfo);
            if (DragDropDataIsValid(dropTarget, droppedObjects))
            {
                // RunAsyncNoAwait lets this method return before the move finishes, so any outcome
                // of the move is handled in the browsing service.
                DoDrop(dropTarget, droppedObjects, windowID).RunAsyncNoAwait();
            }
        }

        /// <summary>
        /// A drag may start only on an Image, a Border whose Child is a ContentPresenter, or a
        /// TextBlock with no logical parent. Any other element under the start point, such as a
        /// scrollbar, returns false. With no VisualSource this check is skipped.
        /// </summary>
        public bool CanDrag(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedObjects, IDragInfo dragInfo)
        {
            if (dragInfo.VisualSource != null)
            {
                // Apply special attention when dragging a project item
                var input = dragInfo.VisualSource.InputHitTest(dragInfo.DragStartPosition);
                if (!(input is Image))
                {
                    if (!(input is Border && (input as Border).Child is ContentPresenter))
                    {
                        if (!(input is TextBlock && (input as TextBlock).Parent == null))
                        {
                            return false;
                        }
                    }
                }
            }
            IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> objects = selectedObjects;
            // With no selection, the item under the cursor is used. If it is not a
            // WidgetCollectionDataItem it becomes null and is left out, so nothing is dragged.
            if (selectedObjects.Count() == 0)
                objects = new List<WidgetCollectionDataItem<IWorkstationObject>> { dragInfo.SourceItem as WidgetCollectionDataItem<IWorkstationObject> }.Where(p => p != null);
            List<IWorkstationObject> list;
            return CanDrag(objects, out list);
        }

        private bool CanDrag(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedObjects, out List<IWorkstationObject> list)
        {
            // Items being edited are removed first, so a selection of one item in edit mode yields
            // an empty list and false.
            list = selectedObjects.Where(p => !p.IsEditing)
                .Select(p => p.DataItem)
                .ToList();

            if (list.IsEmpty())
                return false;
            // A single item skips the environment check.
            if (list.Count > 1 && !list.AreWithinSameEnvironment())
            {
                // Multiple drag should produced data only for items within the same environment
                return false;
            }
            return true;
        }

        private IWorkstationObject ExtractDropTarget(IDropInfo dropInfo)
        {
            // Null when the target is not a WidgetCollectionDataItem, which DragDropDataIsValid
            // then rejects.
            return (dropInfo.TargetItem as WidgetCollectionDataItem<IWorkstationObject>)?.DataItem;
        }

        private async Task DoDrop(IWorkstationObject dropTarget, List<RestObject> droppedObjects, string windowID)
        {
            await _browsingRestObjectService.MoveRestObjectToAnotherFolder(droppedObjects, dropTarget as IRestContainer, windowID);
        }

        private bool DragDropDataIsValid(IWorkstationObject dropTarget, List<RestObject> droppedObjects)
        {
            // The target must be a Folder or a MyPersonalObjectsFolder, and every dragged object
            // must share its project UniqueId and support changes. One object from another project
            // rejects the whole drop.
            if (dropTarget != null && (dropTarget.WorkstationObjectType == ClientObjectType.Folder || dropTarget.WorkstationObjectType == ClientObjectType.MyPersonalObjectsFolder))
            {
                var projectId = dropTarget.Project.UniqueId;
                if (droppedObjects.All(p => p.Project.UniqueId.Equals(projectId) && p.AreChangesSupported()))
                {
                    return true;
                }
            }
            return false;
        }

        private List<RestObject> ExtractDroppedObjects(IDropInfo dropInfo)
        {
            var droppedObjects = new List<RestObject>();
            if (dropInfo.Data is DataObject)
            {
                // Reads the list stored by SetData in GenerateDragData. Data from any other source
                // gives null and so an empty list. Items that are not RestObjects are left out, so
                // a mixed drag checks and moves only its RestObjects.
                var restObjects = (dropInfo.Data as DataObject)?.GetData(typeof(List<IWorkstationObject>)) as List<IWorkstationObject>;
                if (restObjects != null)
                {
                    droppedObjects = restObjects.Where(x => x is RestObject).Select(x => (RestObject)x).ToList();
                }
            }
            return droppedObjects;
        }
    }
}
