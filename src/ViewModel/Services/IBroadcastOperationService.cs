using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Clipboard and undo/redo state shared between windows; undo and redo are tracked for each
    /// windowId.
    /// </summary>
    public interface IBroadcastOperationService
    {
        /// <summary>
        /// List of workstation objects that have been previously copied
        /// </summary>
        List<IWorkstationObject> CopiedObjects { get; }

        /// <summary>
        /// Copies the given objects to the internal memory 
        /// </summary>
        /// <param name="selectedObjects">Selected user objects</param>
        void Copy(List<IWorkstationObject> selectedObjects);

        /// <summary>
        /// Checks if the last operation can be undone
        /// </summary>
        /// <param name="windowId">Window in which this ViewModel exists</param>
        /// <param name="smartFolder">Browsing "folder"</param>
        /// <param name="parentNode">Current parent folder node</param>
        /// <returns></returns>
        bool CanUndoOperation(string windowId, SmartFolder smartFolder, IWorkstationObject parentNode);

        /// <summary>
        /// Performs the necessary operations to undo an operation 
        /// </summary>
        /// <param name="windowId">Window in which this ViewModel exists</param>
        /// <param name="undoAction">Action to perform in order to undo an operation</param>
        void Undo(string windowId, Action<DataObjectOperation> undoAction);


        /// <summary>
        /// Checks if the last operation can be redone
        /// </summary>
        /// <param name="windowId">Window in which this ViewModel exists</param>
        /// <param name="smartFolder">Browsing "folder"</param>
        /// <param name="parentNode">Current parent folder node</param>
        bool CanRedoOperation(string windowId, SmartFolder smartFolder, IWorkstationObject parentNode);


        /// <summary>
        /// Performs the necessary operations to redo an operation 
        /// </summary>
        /// <param name="windowId">Window in which this ViewModel exists</param>
        /// <param name="redoAction">Action to perform in order to redo an operation</param>
        void Redo(string windowId, Action<DataObjectOperation> redoAction);

    }
}
