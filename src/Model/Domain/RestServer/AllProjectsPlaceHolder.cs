/*
 * Provides one shared project-like entry whose only real values are a display name from
 * Constants.ALL_APPLICATIONS and the Project subtype. Environment, identifiers, owner and dates
 * are null or default, so callers must not read meaning into them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Domain.RestServer
{
    public class AllProjectsPlaceHolder : IWorkstationProject
    {
        /// <summary>
        /// Created once when the type is first used. The private constructor leaves GetInstance as
        /// the only way to reach it, so reference comparison can pick it out.
        /// </summary>
        private static readonly AllProjectsPlaceHolder _singleInstance = new AllProjectsPlaceHolder();

        private AllProjectsPlaceHolder()
        {
        }

        public IWorkstationEnvironment Environment => null;

        public List<IWorkstationObject> Children { get; set; }

        public ObservableCollection<IWorkstationContainer> ChildrenContainers => null;

        public string UniqueId => null;

        public string Name => Constants.ALL_APPLICATIONS;

        public ObjectSubtype Subtype => ObjectSubtype.Project;

        public DateTime DateModified => default(DateTime);

        public DateTime DateCreated => default(DateTime);

        public IOwner Owner => null;

        public IWorkstationProject Project => null;

        public string Id => null;

        public ClientObjectType WorkstationObjectType => ClientObjectType.Default;

        public static AllProjectsPlaceHolder GetInstance()
        {
            return _singleInstance;
        }

        /// <summary>
        /// Raises no notification, so assigning Children is never announced.
        /// </summary>
        public void RaiseChildrenPropertyChanged()
        {
        }
    }
}
