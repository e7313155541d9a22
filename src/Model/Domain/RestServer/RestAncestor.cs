/*
 * Represents an ancestor folder of a REST project object as a lightweight workstation container,
 * built from an ancestor DTO and its owning project. Name and Id come from the DTO, while owner,
 * subtype and child containers are fixed values.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils.Extensions;

#endregion

namespace Workstation.Model.Domain.RestServer
{
    public class RestAncestor : IWorkstationContainer
    {
        private AncestorDTO _ancestorDTO;
        private RestProject _project;
        private string _uniqueId = string.Empty;

        public RestAncestor(RestProject project, AncestorDTO ancestorDTO, ClientObjectType workstationObjectType = ClientObjectType.Folder)
        {
            ancestorDTO.EnsureObjectNotNull(nameof(ancestorDTO));
            project.EnsureObjectNotNull(nameof(project));
            _ancestorDTO = ancestorDTO;
            _project = project;
            // Defaults to Folder when the caller does not pass a type.
            WorkstationObjectType = workstationObjectType;
        }

        #region IWorkstationObject

        public IWorkstationContainer ParentDataObject { get; set; }

        /// <summary>
        /// Computed from the project's UniqueId on first read and then cached, so later changes to
        /// the project's identity do not show here. Example: project "env/p1" and Id "f9" give
        /// "env/p1/f9".
        /// </summary>
        public string UniqueId => string.IsNullOrEmpty(_uniqueId) ? _uniqueId = $"{Project.UniqueId}/{Id}" : _uniqueId;
        public string Name => _ancestorDTO.Name;
        public ObjectSubtype Subtype => ObjectSubtype.Reserved;
        // No real info on this, nor is it important
        public DateTime DateModified => DateTime.Now;
        // No real info on this, nor is it important
        public DateTime DateCreated => DateTime.Now;
        public IOwner Owner => null;

        #endregion

        #region IWorkstationContainer

        public IWorkstationProject Project => _project;

        #endregion

        #region IWorkstationSortableObject

        public string Id => _ancestorDTO.Id;

        #endregion

        public ClientObjectType WorkstationObjectType { get; set; }

        /// <summary>
        /// Not initialized, so it is null until a caller assigns a list.
        /// </summary>
        public List<IWorkstationObject> Children { get; set; }
        /// <summary>
        /// Always null, even when Children holds containers.
        /// </summary>
        public ObservableCollection<IWorkstationContainer> ChildrenContainers => null;

        // We don't expect a RestAncestor's Children to change, so
        // this is a no-op
        public void RaiseChildrenPropertyChanged()
        {
        }
    }
}
