/*
 * Declares publishing for dossiers from three sources (RestObject items, a LocalFileInfo, or a
 * binary string) plus unpublishing of one RestObject, with optional window tokens and callbacks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Extensions;
using Workstation_Integration;

namespace Workstation.ViewModel.Services
{
    public interface IPublishDossierService
    {
        Task Publish(List<RestObject> restDossiers, List<IOwner> recipients = null);

        Task Publish(LocalFileInfo localDossier, IEnumerable<IWorkstationEnvironment> availableEnvironments, string windowToken = null, Action<RestObject> saveAndPublishCallback = null, IDossierEditor dossierEditor = null);

        /// <summary>
        /// Unlike the other publish overloads this one returns void, so callers cannot await it;
        /// the optional saveAndPublishCallback takes a RestObject.
        /// </summary>
        void Publish(string binary, IEnumerable<IWorkstationEnvironment> availableEnvironments, string windowToken = null, Action<RestObject> saveAndPublishCallback = null, string initialName = null, IDossierEditor dossierEditor = null);

        Task<bool> Unpublish(RestObject restDossier, string windowToken = null, Action unpublishCallback = null);
    }
}
