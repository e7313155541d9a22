/*
 * A RestProject for a given environment with a fixed display name and a new GUID as its Id on each
 * construction. Its child lists are private to the instance. The Children setter ignores
 * assignments, and RaiseChildrenPropertyChanged does nothing, so the lists can be changed only in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Domain.Configuration
{
    public class ConfigurationProject : RestProject
    {
        private List<IWorkstationObject> _children = new List<IWorkstationObject>();
        private ObservableCollection<IWorkstationContainer> _childrenContainers = new ObservableCollection<IWorkstationContainer>();

        public ConfigurationProject(RestEnvironment environment)
            : base(environment, new ProjectDTO() { Name = "Configuration Project", Id = Guid.NewGuid().ToString() })
        {
            // The base constructor has already received the environment by the time this check
            // runs.
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }
        }

        public override void RaiseChildrenPropertyChanged()
        {
        }

        /// <summary>
        /// Callers may add to or remove from the returned list, but assigning a new list has no
        /// effect.
        /// </summary>
        public override List<IWorkstationObject> Children
        {
            get
            {
                return _children;
            }
            set
            {
                // Do nothing
            }
        }

        public override ObservableCollection<IWorkstationContainer> ChildrenContainers
        {
            get
            {
                return _childrenContainers;
            }
        }

        public override ObjectSubtype Subtype
        {
            get
            {
                return ObjectSubtype.ConfigurationProject;
            }
        }

        public override ClientObjectType WorkstationObjectType
        {
            get
            {
                return ClientObjectType.ConfigurationProject;
            }
        }
    }
}
