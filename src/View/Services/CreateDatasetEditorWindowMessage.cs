/*
 * Message for a dataset editor window, built either to edit an existing dataset or to create a new
 * one under a container with a given name; ObjectType is set in both cases.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class CreateDatasetEditorWindowMessage : CreateDatasetWindowMessageBase
    {
        public string NewInstanceName { get; set; }

        public CreateDatasetEditorWindowMessage(RestDataset selectedObject,Action<IWorkstationObject> callBack) : base(callBack)
        {
            OriginalObject = selectedObject;

            // A null dataset still yields a usable message: ObjectType falls back to Dataset and
            // OriginalObject stays null.
            if (selectedObject != null)
            {
                ObjectType = selectedObject.WorkstationObjectType;
            }
            else
            {
                ObjectType = ClientObjectType.Dataset;
            }

        }

        /// <summary>
        /// Creation path: OriginalObject stays null, while ParentContainer and NewInstanceName hold
        /// where the object goes and what it is called.
        /// </summary>
        public CreateDatasetEditorWindowMessage(IWorkstationContainer parentContainer, string newObjectName, Action<IWorkstationObject> callBack)
            : base(callBack)
        {
            ParentContainer = parentContainer;           
            NewInstanceName = newObjectName;
            ObjectType = ClientObjectType.Dataset;
        }
    }
}
