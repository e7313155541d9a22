/*
 * Keeps the workstation's windows in step over object operations such as paste, move and rename,
 * and keeps a one-step undo and redo per window. An operation arrives as a DataObjectOperation
 * message on the messenger's empty token. It is re-sent to each other window with a non-empty id,
 * using that id as the token, and then recorded as the last operation of the window it came from.
 * Undo builds the inverse of that recorded operation, hands it to the caller's action and
 * broadcasts it, then moves the original to the redoable set; Redo replays the original. The copy
 * buffer and paste target properties are plain shared state for callers.
 */
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Workstation.ViewModel.Services.Operations
{
    public class BroadcastOperationService : IBroadcastOperationService
    {
        private IWindowService _windowService;
        private IMessenger _localMessenger;
        private List<IWorkstationObject> _copiedObjects;
        private List<IWorkstationObject> _targetObjects;
        private IWorkstationObject _targetParentBrowsingNode;
        /// <summary>
        /// Holds only the most recent operation per window id, so each window can undo one step; a
        /// new entry for the same window overwrites the previous one.
        /// </summary>
        private Dictionary<string, DataObjectOperation> _operationHistory = new Dictionary<string, DataObjectOperation>();
        /// <summary>
        /// Holds the operation undone per window id, waiting for Redo; the entry lives until a new
        /// operation is stored for that window.
        /// </summary>
        private Dictionary<string, DataObjectOperation> _redoableOperations = new Dictionary<string, DataObjectOperation>();

        public BroadcastOperationService(IWindowService windowService, IMessenger messengerToUse = null)
        {
            if (messengerToUse != null)
            {
                _localMessenger = messengerToUse;
            }
            else
            {
                _localMessenger = Messenger.Default;
            }

            _windowService = windowService;

            // The service listens only on the empty token, while SyncObjectOperation sends only on
            // non-empty window ids, so its own broadcasts never come back into this handler.
            _localMessenger.Register<DataObjectOperation>(this, string.Empty, dataObjectOperation => {

                SyncObjectOperation(dataObjectOperation);
            });
        }
        private void SyncObjectOperation(DataObjectOperation objectOperation)
        {
            _windowService.GetWindowIdList()
                    .ForEach(windowId =>
                    {
                        // Empty ids are skipped so the message stays off the service's own
                        // empty-token registration, and the operation's own window is skipped
                        // because it already did the work; a null operation has no id to match, so
                        // it goes to every non-empty window.
                        if (!String.IsNullOrEmpty(windowId) && !windowId.Equals(objectOperation?.WindowId))
                        {
                            _localMessenger.Send<DataObjectOperation>(objectOperation, windowId);
                        }
                    });

            StoreUndoOperation(objectOperation);
        }
        private void StoreUndoOperation(DataObjectOperation objectOperation)
        {
            // Operations without a window id are still broadcast but are not recorded, so they
            // cannot be undone.
            if (objectOperation == null || objectOperation.WindowId == null) return;
            _operationHistory[objectOperation.WindowId] = objectOperation;

            /* removing the windowId key from redo operations dictionary if its present already */
            _redoableOperations.Remove(objectOperation.WindowId);
        }

        public List<IWorkstationObject> CopiedObjects
        {
            get { return _copiedObjects; }
            set { _copiedObjects = value; }
        }

        /// <summary>
        /// Takes its own copy of the list itself (the objects in it are shared), so later changes
        /// to the caller's selection leave the copied set as it was; null clears the buffer. The
        /// CopiedObjects setter, by contrast, stores the given list as is.
        /// </summary>
        public void Copy(List<IWorkstationObject> selectedObjects)
        {
            if (selectedObjects == null)
            {
                _copiedObjects = null;
                return;
            }

            _copiedObjects = new List<IWorkstationObject>(selectedObjects.Count);
            _copiedObjects.AddRange(selectedObjects);
        }

        public List<IWorkstationObject> TargetObjects
        {
            get { return _targetObjects; }
            set { _targetObjects = value; }
        }

        public IWorkstationObject TargetParentBrowsingNode
        {
            get { return _targetParentBrowsingNode; }
            set {  _targetParentBrowsingNode = value; }
        }
        /// <summary>
        /// Returns false when the window has no recorded operation, so Undo can be called safely
        /// only after this returns true.
        /// </summary>
        public bool CanUndoOperation(string windowId, SmartFolder smartFolder, IWorkstationObject parentNode)
        {
            if (!_operationHistory.ContainsKey(windowId))
                return false;

            DataObjectOperation operation = _operationHistory[windowId];

            // False only when both the smart folder and the parent node differ; a match on either
            // is enough. Example: same smart folder but another parent node gives true.
            if (operation.ExpectedSmartFolder != smartFolder && operation.ExpectedParentBrowsingNode != parentNode)
                return false;

            return true;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the window has no recorded operation. Only paste, move
        /// and rename have inverses; for CopyTo and any other type it returns at once and leaves
        /// both history and redo untouched.
        /// </summary>
        public void Undo(string windowId, Action<DataObjectOperation> undoAction)
        {
            DataObjectOperation operation = _operationHistory[windowId];

            WorkStationObjectAction inverseOperation;
            List<IWorkstationObject> inverseTargetList = null;
            List<IWorkstationObject> inverseSourceList = null;

            switch (operation.OperationType)
            {
                // inverse of paste operation is delete
                case WorkStationObjectAction.Paste:
                    inverseOperation = WorkStationObjectAction.Delete;
                    // A paste is undone by deleting what it produced, so the pasted targets become
                    // the sources of the delete and the inverse has no target list.
                    inverseSourceList = operation.TargetList;
                    break;
                // inverse of MoveTo operation is MoveTo as well
                case WorkStationObjectAction.MoveTo:
                    inverseOperation = WorkStationObjectAction.MoveTo;
                    // Swapping target and source turns a move from A to B into a move from B to A.
                    inverseTargetList = operation.TargetList;
                    inverseSourceList = operation.SourceList;
                    break;
                case WorkStationObjectAction.Rename:
                    // Rename swaps the two lists in the same way as MoveTo.
                    inverseOperation = WorkStationObjectAction.Rename;
                    inverseTargetList = operation.TargetList;
                    inverseSourceList = operation.SourceList;
                    break;
                case WorkStationObjectAction.CopyTo:
                    return;
                default:
                    return;
            }

            DataObjectOperation inverseOperationObject = new DataObjectOperation(
                inverseOperation,
                inverseTargetList,
                inverseSourceList);

            // The caller's action applies the inverse locally first; broadcasting it then lets the
            // other windows apply it too.
            undoAction(inverseOperationObject);
            SyncObjectOperation(inverseOperationObject);

            // The undone operation moves from the history to the redoable operations.
            _operationHistory.Remove(windowId);
            // The original operation, not its inverse, is kept so that Redo can replay it
            // unchanged.
            _redoableOperations[windowId] = operation;
        }

        public bool CanRedoOperation(string windowId, SmartFolder smartFolder, IWorkstationObject parentNode)
        {
            if(!_redoableOperations.ContainsKey(windowId))
                return false;

            DataObjectOperation operation = _redoableOperations[windowId];

            if (operation.ExpectedSmartFolder != smartFolder && operation.ExpectedParentBrowsingNode != parentNode)
                return false;

            return true;
        }

        public void Redo(string windowId, Action<DataObjectOperation> redoAction)
        {
            // Throws KeyNotFoundException when nothing was undone in the window, so callers check
            // CanRedoOperation first.
            DataObjectOperation operation = _redoableOperations[windowId];

            // The operation is done again as it was first done. Broadcasting it with its window id
            // makes it that window's history again and clears it from the redoable operations.
            redoAction(operation);
            SyncObjectOperation(operation);
        }
    }
}
