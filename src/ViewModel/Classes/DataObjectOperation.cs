using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.Classes
{
    /// <summary>
    /// Describes a change to workstation objects so each view can decide whether to refresh.
    /// </summary>
    public class DataObjectOperation
    {
        public WorkStationObjectAction OperationType;
        public List<IWorkstationObject> SourceList { get; set; }
        public List<IWorkstationObject> TargetList { get; set; }

        public IWorkstationObject ExpectedParentBrowsingNode;
        /// <summary>
        /// Gets or sets the expected smart folder. The expected smart folder tells which category that this event should be only
        /// resopnse.
        /// </summary>
        /// <value>The expected smart folder.</value>
        public SmartFolder ExpectedSmartFolder;
        public string WindowId;

        public DataObjectOperation(WorkStationObjectAction operation, List<IWorkstationObject> sources = null, List<IWorkstationObject> targets = null)
        {
            OperationType = operation;
            SourceList = sources;
            TargetList = targets;
        }

        /// <summary>
        /// True when the operation concerns the given browsing node or smart folder; a matching
        /// expected parent wins before any type filtering.
        /// </summary>
        public bool IsSuitableToSync(IWorkstationObject parentBrowsingNode, SmartFolder smartFolder)
        {
            if(ExpectedParentBrowsingNode != null && ExpectedParentBrowsingNode.Equals(parentBrowsingNode))
                return true;

            var targetList = TargetList?.Where(p => p.IsValidType(smartFolder));
            var sourceList = SourceList?.Where(p => p.IsValidType(smartFolder));

            switch (OperationType)
            {
                case WorkStationObjectAction.Delete:  // Items are deleted.
                    // Delete only needs sources of a type valid for the folder; a null SourceList
                    // goes to IsEmpty as null.
                    return !sourceList.IsEmpty();
                case WorkStationObjectAction.Paste:  //Items are pasted
                case WorkStationObjectAction.New:	   // Items are created or imported
                    return !targetList.IsEmpty();
                case WorkStationObjectAction.Update:  //Items are updated
                    return !sourceList.IsEmpty() && !targetList.IsEmpty();
                case WorkStationObjectAction.MoveTo:  //Items are moved from one place to another
                    // MoveTo checks the unfiltered targets and compares the first target's parent
                    // with the node, so the smart folder plays no part.
                    if (TargetList.IsEmpty())
                        break;
                    // A target that is not a RestObject has no parent here and the move does not
                    // match.
                    var targetParentNode = (TargetList.First() as RestObject)?.ParentDataObject;
                    if (targetParentNode?.Equals(parentBrowsingNode) ?? false)
                        return true;
                        
                    break;
                case WorkStationObjectAction.Rename:  // Item are renamed
                    return !sourceList.IsEmpty() && !targetList.IsEmpty();
                case WorkStationObjectAction.Certify: //Items are certified
                case WorkStationObjectAction.Decertify: //Items are decertified.
                    return !sourceList.IsEmpty() && !targetList.IsEmpty();
                case WorkStationObjectAction.UpdateLocalFile: // one or more files within items change.
                    return !sourceList.IsEmpty();
            }
            // Actions not listed, and MoveTo without a matching parent, do not sync.
            return false;
        }
    }
}
