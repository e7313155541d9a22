/*
 * Message for a dataset schedule window that records the dataset and fixes ObjectType to Dataset,
 * even when the dataset passed in is null.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class CreateDatasetScheduleWindowMessage : CreateDatasetWindowMessageBase
    {
        public CreateDatasetScheduleWindowMessage(RestDataset selectedObject, Action<IWorkstationObject> callBack)
            : base(callBack)
        {
            OriginalObject = selectedObject;
            ObjectType = ClientObjectType.Dataset;
        }
    }
}
