/*
 * Base for placeholder entries shown among environments. Every member is virtual and returns an
 * empty default: null, default dates, a NotApplicable status, the Environment subtype or the
 * Default object type. Subclasses override only what they display. LastConnectionDate is the only
 * value that is actually stored.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Domain
{
    public abstract class WorkstationEnvironmentPlaceHolderBase : IWorkstationEnvironment, IPlaceHolder
    {
        protected WorkstationEnvironmentPlaceHolderBase()
        { }

        public virtual List<IWorkstationObject> Children { get { return null; } }

        public virtual List<IWorkstationContainer> ChildrenContainers { get { return null; } }

        public virtual DateTime LastConnectionDate
        {
            get;
            set;
        }

        public virtual DateTime DateCreated { get { return default(DateTime); } }

        public virtual DateTime DateModified { get { return default(DateTime); } }

        public virtual string Id { get { return null; } }

        public virtual string Name { get { return null; } }

        public virtual IOwner Owner { get { return null; } }

        public virtual IWorkstationProject Project { get { return null; } }

        /// <summary>
        /// NotApplicable marks the placeholder as having no connection state.
        /// </summary>
        public virtual ConnectionStatus Status { get { return ConnectionStatus.NotApplicable; } }

        public virtual ObjectSubtype Subtype { get { return ObjectSubtype.Environment; } }

        public virtual string UniqueId { get { return null; } }

        public virtual ClientObjectType WorkstationObjectType { get { return ClientObjectType.Default; } }
    }
}
