/*
 * Message for a send-to-libraries dialog that holds one or more selected objects; only one of its
 * three constructors supplies a callback.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateSendToLibrariesDialogMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// This constructor and the list constructor call the base constructor without a callback.
        /// </summary>
        public CreateSendToLibrariesDialogMessage(IWorkstationObject selectedObject)
        {
            SelectedObjects = new List<IWorkstationObject>() { selectedObject };
        }

        /// <summary>
        /// Keeps the list exactly as given, without copying it; a null argument leaves
        /// SelectedObjects null.
        /// </summary>
        public CreateSendToLibrariesDialogMessage(List<IWorkstationObject> selectedObjects)
        {
            SelectedObjects = selectedObjects;
        }

        public CreateSendToLibrariesDialogMessage (IWorkstationObject selectedObject, Action<RestObject> callback) : base(callback)
        {
            SelectedObjects = new List<IWorkstationObject>() { selectedObject };
        }

        public List<IWorkstationObject> SelectedObjects { get; set; }
        public string ParentWindowId { get; set; }



        public void Execute(IWorkstationObject selectedObject)
        {
            // Hands the object to the base Execute directly rather than wrapping it in an array.
            base.Execute(selectedObject);
        }
    }
}
