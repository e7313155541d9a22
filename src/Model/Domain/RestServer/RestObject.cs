/*
 * Base model for objects fetched from a REST environment, wrapping an EVRELORObjectDTO and
 * exposing its fields with change notification. The project passed in serves as both the owning
 * project and the default parent. Replacing the DTO raises the derived properties again and
 * recomputes the client object type. GetPaths builds a breadcrumb from the environment down to the
 * object, decoding and caching the DTO's ancestors, with a special shape for objects under the
 * profiles folder; ResetPaths clears that cache. Identity is a cached UniqueId made from the
 * project's UniqueId and the object's Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Workstation.Model.Common;
using Workstation.Model.Domain.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Domain.RestServer
{
    public class RestObject : NotifyPropertyChangedBase, IWorkstationObject
    {
        protected EVRELORObjectDTO _evrelorObjectDTO;

        protected IWorkstationContainer _parentDataObject;
        protected RestProject _project;

        private ClientObjectType _workstationObjectType;

        private string _uniqueId = string.Empty;

        public RestObject(RestProject project, EVRELORObjectDTO dto)
        {
            if (dto == null)
            {
                // A null project is accepted here, yet UniqueId and GetPaths dereference it.
                throw new ArgumentNullException(nameof(EVRELORObjectDTO));
            }
            _evrelorObjectDTO = dto;
            // Computed once here, and again only when the DTO is replaced or the type is set
            // directly.
            _workstationObjectType = dto.GetClientObjectType();
            _project = project;
            _parentDataObject = project;
        }

        public virtual EVRELORObjectDTO EVRELORObjectDTO
        {
            get => _evrelorObjectDTO;
            set
            {
                // Compares references: the same DTO instance raises nothing, while a different
                // instance with equal content still notifies.
                if (_evrelorObjectDTO == value)
                {
                    return;
                }

                _evrelorObjectDTO = value
                                 ?? throw new ArgumentNullException(nameof(EVRELORObjectDTO));
                RaisePropertyChanged(nameof(EVRELORObjectDTO));
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(Description));
                // Set through the property so that WorkstationObjectType raises its own change as
                // well.
                WorkstationObjectType = _evrelorObjectDTO.GetClientObjectType();
            }
        }

        public virtual string Name
        {
            get => EVRELORObjectDTO.Name;
            set
            {
                // Writes into the DTO object itself, so anything else holding that DTO sees the
                // new name.
                EVRELORObjectDTO.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public ObjectSubtype Subtype => EVRELORObjectDTO.Subtype;

        public DateTime DateModified => EVRELORObjectDTO.DateModified;

        public DateTime DateCreated => EVRELORObjectDTO.DateCreated;

        public IOwner Owner => EVRELORObjectDTO.Owner;

        public IWorkstationContainer ParentDataObject
        {
            get => _parentDataObject;
            set
            {
                _parentDataObject = value;
                RaisePropertyChanged(nameof(ParentDataObject));
            }
        }

        public void ResetPaths()
        {
            DecodedAncestors = null;
        }

        public IEnumerable<RestAncestor> DecodedAncestors { get; private set; }

        private void DecodeAncestors(AncestorDTO[] fullObjAncestors)
        {
            // Decoded only once. Later calls ignore fullObjAncestors until ResetPaths clears the
            // cache.
            if (DecodedAncestors == null)
            {
                var ancestorsDTO = fullObjAncestors ?? EVRELORObjectDTO.Ancestors;
                if (ancestorsDTO != null)
                {
                    if (ancestorsDTO.Any(a => a.Id == Constants.PROFILES_FOLDER_ID))
                    {
                        DecodedAncestors = GetPersonalObjectsChildrenAncestors(ancestorsDTO);
                    }
                    else
                    {
                        // Drops the first ancestor. For example, [A0, A1, A2] yields folders A1
                        // and A2.
                        DecodedAncestors = ancestorsDTO.Select(a => new RestAncestor(Project, a, ClientObjectType.Folder)).Where((a, i) => i > 0).ToList();
                    }
                }
            }
        }

        public List<IWorkstationObject> GetPaths(AncestorDTO[] fullObjAncestors = null)
        {
            var paths = new List<IWorkstationObject>();
            // The breadcrumb runs environment, project, decoded ancestors, then the object. For
            // example, with ancestors [A0, A1, A2] the result is environment, project, A1, A2,
            // object.
            paths.Add(
            new RestAncestor(Project, new AncestorDTO(Project.Environment),
        ClientObjectType.Folder)
            {
                WorkstationObjectType = Project.Environment.WorkstationObjectType
            });

            // Objects in a configuration project skip the project and ancestor entries, giving
            // only the environment and the object.
            if (Project.WorkstationObjectType != ClientObjectType.ConfigurationProject)
            {
                paths.Add(new RestAncestor(Project, new AncestorDTO(Project), Project.WorkstationObjectType));
                DecodeAncestors(fullObjAncestors);
                if (DecodedAncestors != null)
                {
                    paths.AddRange(DecodedAncestors);
                }
            }

            paths.Add(new RestAncestor(Project, new AncestorDTO(this), WorkstationObjectType));
            return paths;
        }

        private IEnumerable<RestAncestor> GetPersonalObjectsChildrenAncestors(AncestorDTO[] originalAncestors)
        {
            const int userFolderLevel = 2;
            var newancestors = new List<RestAncestor>();
            // With [P0, P1, P2, P3], the result is a folder named MY_PERSONAL_OBJECTS_FOLDER
            // carrying P2's id and level, followed by P3. Three or fewer ancestors give an empty
            // list.
            if (originalAncestors.Length > userFolderLevel)
            {
                var oAncestor = originalAncestors[userFolderLevel];
                newancestors.Add(new RestAncestor(Project, new AncestorDTO(Constants.MY_PERSONAL_OBJECTS_FOLDER, oAncestor.Id, oAncestor.Level), ClientObjectType.Folder));
                newancestors.AddRange(originalAncestors.Select(a => new RestAncestor(Project, a, ClientObjectType.Folder)).Where((a, i) => i > userFolderLevel).ToList());
            }
            return newancestors;
        }

        IWorkstationProject IWorkstationObject.Project => _project;

        public RestProject Project => _project;

        public string Id => EVRELORObjectDTO.Id;

        public ClientObjectType WorkstationObjectType { get => _workstationObjectType;
            set { _workstationObjectType = value; RaisePropertyChanged(nameof(WorkstationObjectType)); }
        }

        public string Abbreviation => EVRELORObjectDTO.Abbreviation;

        public string Description => EVRELORObjectDTO.Description;

        public string Version => EVRELORObjectDTO.Version;

        public string UniqueId
        {
            get
            {
                if (String.IsNullOrEmpty(_uniqueId))
                {
                    // Cached after the first read, so the value stays the same even if the DTO is
                    // later replaced with one carrying another id.
                    _uniqueId = $"{Project.UniqueId}/{Id}";
                }
                return _uniqueId;
            }
        }

        public override bool Equals(Object obj)
        {
            var objToCompare = obj as RestObject;
            if (objToCompare == null)
            {
                return false;
            }

            if (!Object.Equals(UniqueId, objToCompare.UniqueId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash is taken from UniqueId, the same value that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            // Returns 1 when there is no project and no cached id, which avoids reading
            // Project.UniqueId. Otherwise it computes and caches UniqueId.
            return Project == null && String.IsNullOrEmpty(_uniqueId) ? 1 : UniqueId.GetHashCode();
        }
    }
}
