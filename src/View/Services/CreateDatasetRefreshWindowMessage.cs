/*
 * Message for a dataset refresh window that records the dataset and fixes ObjectType to Dataset;
 * unlike the editor message, it never reads the dataset's own type.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class CreateDatasetRefreshWindowMessage : CreateDatasetWindowMessageBase
    {
        public CreateDatasetRefreshWindowMessage(RestDataset selectedObject, Action<IWorkstationObject> callBack)
            : base(callBack)
        {
            OriginalObject = selectedObject;
            ObjectType = ClientObjectType.Dataset;
        }
    }
}
