/*
 * Builds REST-side workstation objects from DTOs by looking up a constructor delegate keyed on the
 * DTO's client object type, and falls back to a plain RestObject for unmapped types. Both Create
 * overloads run that lookup, and the extension overload also attaches a parent container.
 * CreateDossier and CreateDataset fill in a fresh DTO with a new GUID id and type fields, then go
 * through the same path. CreateWorkstationObjectByType builds objects from only an id and a type,
 * and sends local files to the shared local project.
 */
using Workstation.Utils.Extensions;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Model.Enums;
using Workstation.Model.Services.Local;
using System;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.Services.RestServer
{
    public static class EVRELORDataObjectHelper
    {
        /// <summary>
        /// Constructor table per client object type, in which several types share one class:
        /// Dataset, Cube and AppSchemaCube all yield RestDataset, and Grid and Chart both yield
        /// RestReport. The folder entries pass the DTO cast with as to FolderDTO, which becomes
        /// null when the DTO is not a FolderDTO.
        /// </summary>
        private static Dictionary<ClientObjectType, Func<RestProject, EVRELORObjectDTO, RestObject>> _dataObjectDelegates =
            new Dictionary<ClientObjectType, Func<RestProject, EVRELORObjectDTO, RestObject>>
            {
                { ClientObjectType.Folder, (project, dto) => { return new RestFolder( project, dto as FolderDTO ); } },
                {    ClientObjectType.MyPersonalObjectsFolder, (project, dto) => new RestMyPersonalObjectFolder( project, dto as FolderDTO)},
                { ClientObjectType.Dossier, (project, dto) => new RestDossier(project, dto)},
                { ClientObjectType.ReportServicesDocument, (project, dto) => new RestRSD(project, dto)},
                { ClientObjectType.Dataset, (project, dto) => new RestDataset(project, dto)},
                { ClientObjectType.Cube, (project, dto) => new RestDataset(project, dto)},
                { ClientObjectType.AppSchemaCube, (project, dto) =>  new RestDataset(project, dto)},
                { ClientObjectType.HyperCard, (project, dto) => new RestHyperCard(project, dto)},
                { ClientObjectType.Grid, (project, dto) => new RestReport(project, dto)},
                { ClientObjectType.Chart, (project, dto) => new RestReport(project, dto)},
                { ClientObjectType.PythonScript, (project, dto) => new RestScript(project, dto)},
                { ClientObjectType.JupyterNotebook, (project, dto) => new RestScript(project, dto)}
            };

        /// <summary>
        /// Returns a delegate rather than an object, so the caller supplies the project and DTO
        /// when it invokes it.
        /// </summary>
        public static Func<RestProject, EVRELORObjectDTO, RestObject> GetInstanceDelegate(EVRELORObjectDTO dto)
        {
            // The type is derived from the DTO itself, so the same DTO always selects the same
            // entry.
            var clientObjectType = dto.GetClientObjectType();
            if (_dataObjectDelegates.ContainsKey(clientObjectType))
            {
                return _dataObjectDelegates[clientObjectType];
            }
            else
            {
                //return empty creation methods for unknows object types
                return (project, genericDTO) => { return new RestObject(project, genericDTO); };
            }
        }

        /// <param name="project">parent project</param>
        /// <param name="dto">The evrelor object.</param>
        /// <returns>RestDataObject</returns>
        public static RestObject Create(RestProject project, EVRELORObjectDTO dto)
        {
            // Unlike the extension overload below, this one does not assign ParentDataObject.
            return GetInstanceDelegate(dto)(project, dto);
        }

        /// <summary>
        /// Creates the specified dto.
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <param name="restProject">The rest project.</param>
        /// <param name="parentDataObject">The parent data object.</param>
        /// <returns>RestDataObject</returns>
        public static RestObject Create(this EVRELORObjectDTO dto, RestProject restProject, IWorkstationContainer parentDataObject = null)
        {
            var newObject = GetInstanceDelegate(dto)(restProject, dto);
            // Assigned after construction even when parentDataObject is null, so it replaces
            // whatever parent the constructor may have set.
            newObject.ParentDataObject = parentDataObject;
            return newObject;
        }

        /// <summary>
        /// Creates the dossier.
        /// </summary>
        /// <param name="parentDataObject">The parent data object.</param>
        /// <param name="dossierName">Name of the dossier; without one, the default new-dossier name in the parent.</param>
        /// <returns>RestDataObjec</returns>
        public static RestObject CreateDossier(IWorkstationContainer parentDataObject, string dossierName = null)
        {
            // Without a name, the first free default name among the parent's children is used; the
            // project is the parent's project cast to RestProject, which is null for any other
            // project type.
            return Create(new EVRELORObjectDTO
            {
                Name = dossierName ?? GetDefaultNewDossierName(parentDataObject),
                Id = System.Guid.NewGuid().ToString(),
                Type = ObjectType.DocumentDefinition,
                Subtype = ObjectSubtype.ReportWritingDocument,
                ViewMedia = ViewMedia.Analysis,
                AccessControl = 255
            }, parentDataObject.Project as RestProject, parentDataObject);
        }

        /// <summary>
        /// Creates the dataset.
        /// </summary>
        /// <param name="parentDataObject">The parent data object.</param>
        /// <param name="datasetName">Name of the dataset.</param>
        /// <returns>RestDataset</returns>
        public static RestDataset CreateDataset(IWorkstationContainer parentDataObject, string datasetName)
        {
            // The result is cast with as, so if the lookup produces anything other than a
            // RestDataset the method returns null.
            return Create(new EVRELORObjectDTO
            {
                Name = datasetName,
                Id = System.Guid.NewGuid().ToString(),
                Type = ObjectType.ReportDefinition,
                Subtype = ObjectSubtype.ReportCube,
            }, parentDataObject.Project as RestProject, parentDataObject) as RestDataset;
        }

        /// <summary>
        /// Gets the default name of the new dossier. If it already exists, it increments the trailing number
        /// </summary>
        /// <param name="parentContainer">The parent folder container</param>
        /// <returns>Default dossier name</returns>
        public static string GetDefaultNewDossierName(IWorkstationContainer parentContainer = null)
        {
            var startCounter = 1;
            var defaultName = string.Format(Constants.NEWDOSSIER_DEFAULT_NAME, startCounter);
            if (parentContainer != null && parentContainer.Children != null)
            {
                // Names are compared lowercased, so case differences still count as a clash.
                // Example: if the children already hold the names formatted with 1 and 2, the loop
                // tests 1, then 2, and stops at 3. With a null parent or null children, the
                // counter-1 name is returned unchecked.
                while (parentContainer.Children.Exists(p => p.Name.ToLower().Equals(defaultName.ToLower())))
                {
                    defaultName = string.Format(Constants.NEWDOSSIER_DEFAULT_NAME, ++startCounter);
                }
            }
            return defaultName;
        }

        /// <summary>
        /// Builds a minimal object from only an id and a type, with every other DTO field left at
        /// its default.
        /// </summary>
        public static IWorkstationObject CreateWorkstationObjectByType(string id, ClientObjectType wsObjectType, RestProject project)
        {
            EVRELORObjectDTO evrelorObjectDTO = new EVRELORObjectDTO { Id = id };
            // Local files treat the id as a file path and use the shared local project, so the
            // project argument is ignored and may be null on this branch.
            if (wsObjectType == ClientObjectType.LocalFile)
            {
                return new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), id);
            }

            // The project check comes after the local-file branch, so only REST objects require a
            // project.
            project.EnsureObjectNotNull(nameof(project));
            if (wsObjectType == ClientObjectType.Dossier)
            {
                // Dossiers get the same view media and subtype that CreateDossier uses, though
                // Type stays unset here.
                evrelorObjectDTO.ViewMedia = ViewMedia.Analysis;
                evrelorObjectDTO.Subtype = ObjectSubtype.ReportWritingDocument;
                return new RestDossier(project, evrelorObjectDTO);
            }

            // Any other type yields a plain RestObject whose WorkstationObjectType is set directly
            // from the argument.
            return new RestObject(project, evrelorObjectDTO) { WorkstationObjectType = wsObjectType };
        }
    }
}
