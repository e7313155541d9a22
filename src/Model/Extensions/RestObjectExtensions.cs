using System;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Services;
using System.Linq;
using Workstation.Utils;
using Workstation.Model.DTO;

namespace Workstation.Model.Extensions
{
    /// <summary>
    /// This class will figure out the correct implementation of the generic method with received parameters and the parent type of the instance.
    /// Each time the parent node is changed(i.e. drag and drop; remove node) this class should be modified to support the scenarios
    /// Created: 11/27/2018
    /// </summary>
    public static class RestObjectExtensions
    {
        /// <summary>
        /// 1. Ancestors provides the given instance of the REST server object with its entire lineage. E.g. if the dataObject is a Document placed inside Folder1 placed in another folder called Folder2
        /// Ancestors will be the instance of the folder1 followed by the instance of the Folder2
        /// 2. We are interested to get the next-level parent node of the dataObject, which is provided at the end of the Ancestors array
        /// 3. The Ancestors list is always sorted in ascending order, hence the top level folder containing the given dataObject will be at the 0th position followed by its the child node
        /// hence the dataObject's parent will be the last entry OR the entry with the lowest hierarchy "level" value
        /// 4. "level" is the value defined by Platform API
        /// <returns>returns the next level container node i.e. the parent of the given instance. E.g For an instance of a REport object(such as grid/prompt) the returned instance will be of the RestFolder</returns>
        /// 5. For restObject instance of RestProject this call will return the instance of RestEnvironmentDTO
        /// </summary>
        public static async Task<IContainerDTO> GetParentDTO(this RestObject restObject, IAPIDataServiceActions apiServiceActions)
        {
            // Stays null when the server returns no object or no ancestors.
            IContainerDTO parentDTO = null;
            // Objects directly under a project have no container node in the client tree, so the
            // parent comes from the server's ancestor list instead.
            if (restObject.ParentDataObject is RestProject)
            {
                var project = restObject.Project;
                // Costs a server round trip each call; the folder branch below does not.
                var restObjectFromURL = await apiServiceActions.GetExtraInformation<EVRELORObjectDTO>(project.EnvironmentDTO, project.ProjectDTO, restObject.EVRELORObjectDTO);
                //return the last of the ordered ancestors
                parentDTO = restObjectFromURL?.Ancestors?.OrderByDescending(p => p.Level).LastOrDefault();
            }
            else
            {
                // Assumes any non-project parent implements IRestContainer; otherwise this is null
                // and the next line throws.
                var folder = restObject.ParentDataObject as IRestContainer;
                parentDTO = folder.ContainerDTO;
            }
            return parentDTO;
        }

        /// <summary>
        /// Removes dataObject from its parent node
        /// </summary>
        public static void RemoveFromParentNode(this RestObject dataObject)
        {
            var parentDataObject = dataObject.ParentDataObject;
            // Only project and folder parents are handled; any other parent leaves the object
            // attached.
            if (parentDataObject is RestProject)
            {
                (parentDataObject as RestProject)?.RemoveChild(dataObject);
            }
            else if (parentDataObject is RestFolder)
            {
                (parentDataObject as RestFolder)?.RemoveChild(dataObject);
            }
        }

        /// <summary>
        /// Creates a publishing workstation client sharelink 
        /// </summary>
        /// <returns>A string containing the sharelink for the given restobject</returns>
        public static string CreateShareLink(this RestObject dataObject)
        {
            // Null checks come before reading the project, so a missing project gives
            // ArgumentNullException rather than a null reference.
            string shareLinkURI = string.Empty;
            if (dataObject == null || dataObject.Project == null || dataObject.Project.EnvironmentDTO == null)
            {
                throw new System.ArgumentNullException("One or more paramaters are null the sharelink cannot be generated");
            }
            var restEnvironmentDTO = dataObject.Project.EnvironmentDTO;
            var projectId = dataObject.Project.Id;
            var documentUri = dataObject.Id;

            string serverAddress = restEnvironmentDTO.DossierServerURL;
            // Missing id or server URL gives ArgumentException, distinct from the null case above.
            if(string.IsNullOrWhiteSpace(serverAddress) || string.IsNullOrWhiteSpace(projectId) || string.IsNullOrWhiteSpace(documentUri))
            {
                throw new System.ArgumentException("One or more Ids are missing the sharelink cannot be generated");
            }
            // The project id fills {0} and the object id fills {1}, so with server URL S the link
            // ends in app/<projectId>/<objectId>/publish under S.
            string path = "app/{0}/{1}/publish";
            Uri uri = serverAddress.ToURI(path, null, projectId, documentUri);
            shareLinkURI = uri.AbsoluteUri; // Uri path
            return shareLinkURI;
        }
    }
}
