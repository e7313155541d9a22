/*
 * Shared base for the dataset window messages. It holds the object being worked on, its parent
 * container, the available environments and the window id, and returns the new or changed object
 * through Execute.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public abstract class CreateDatasetWindowMessageBase : WindowMessageCallBackBase
    {
        /// <summary>
        /// A public field rather than a property; each subclass sets it in its constructor.
        /// </summary>
        public ClientObjectType ObjectType;

        public IReadOnlyList<IWorkstationEnvironment> AvailableEnvironments { get; set; }

        public IWorkstationObject OriginalObject { get; set; }

        public string ParentWindowId { get; set; }

        public IWorkstationContainer ParentContainer { get; set; }

        public CreateDatasetWindowMessageBase(Action<IWorkstationObject> callBack) : base(callBack)
        {

        }

        public void Execute(IWorkstationObject newDataObject)
        {
            Execute(new object[] { newDataObject });
        }
    }

}
