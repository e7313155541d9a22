/*
 * Builds the absolute publish address for a report services document from its environment's
 * dossier server URL plus the project and document ids. It throws ArgumentException for any other
 * object type, including null, and ArgumentNullException when that URL is empty.
 */
using System;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;

namespace Workstation.ViewModel.Services.Operations
{
    public class EditingRSDService:IEditingRSDService
    {
        public string GetRSDLink(RestObject rsdObject)
        {
            if (rsdObject?.WorkstationObjectType != ClientObjectType.ReportServicesDocument)
            {
                throw new ArgumentException("rsdObject");
            }

            var project = rsdObject.Project;
            string dossierUrl = (project?.Environment).EnvironmentDTO.DossierServerURL;
            if (string.IsNullOrEmpty(dossierUrl))
            {
                throw new ArgumentNullException("DossierServerURL");
            }

            string projectId = project.Id;

            UriBuilder uriBuilder;
            // Editing report not support web UI 11 yet, add project and document id in path.
            // {dossierServerUrl}app/{projectId}/{documentId}/publish
            uriBuilder = new UriBuilder(dossierUrl);
            // Plain concatenation with no separator added: a base path of "/Dossier/" with project
            // P1 and document D1 gives "/Dossier/app/P1/D1/publish".
            uriBuilder.Path = uriBuilder.Path + string.Format("app/{0}/{1}/publish", projectId, rsdObject.Id);
            return uriBuilder.Uri.AbsoluteUri;
        }
    }
}
