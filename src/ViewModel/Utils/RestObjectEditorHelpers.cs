/*
 * Narrows the environments an editor offers for a REST object and checks that such an object
 * carries what REST calls need. When the object's project resolves to an environment, the result
 * is a one-item list holding a clone of that environment filtered to the project; otherwise the
 * full list comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Utils;

namespace Workstation.ViewModel.Utils
{
    public static class RestObjectEditorHelpers
    {
        /// <summary>
        /// Substitution happens only when the object has no environment id and the based-on
        /// objects' non-empty ids collapse to one distinct value. Ids A, A and empty give one id,
        /// so the first based-on object stands in; ids A and B give two, so the full list is
        /// returned.
        /// </summary>
        public static IEnumerable<IWorkstationEnvironment> GetAvailableEnvironments(RestObject restObject, IEnumerable<IWorkstationEnvironment> availableEnvironments, IEnumerable<RestObject> basedOnObjects = null)
        {
            if (restObject.GetEnvironmentId().IsNullOrEmpty())
            {
                var ids = basedOnObjects?.Select(r => r.GetEnvironmentId()).Where(eId => !eId.IsNullOrEmpty()).Distinct();
                // If the restobject's environment id is null, get the other restobject's env id to clarify the environment
                if (ids != null && ids.Count() == 1)
                {
                    ids.First();
                    restObject = basedOnObjects.First();
                }
            }

            return GetAvailableEnvironments(restObject?.Project, availableEnvironments);
        }

        public static IEnumerable<IWorkstationEnvironment> GetAvailableEnvironments(RestProject project, IEnumerable<IWorkstationEnvironment> availableEnvironments)
        {
            if (project.GetEnvironmentId().IsNullOrEmpty())
                return availableEnvironments;

            // The filtered clone keeps only projects whose Id equals the source project's Id;
            // static Equals and p?.Id tolerate null entries.
            var originalProject = project.Project;
            IWorkstationEnvironment availableEnv = (originalProject.Environment as RestEnvironment)
                .CreateFilteredClone(p => Equals(originalProject.Id, p?.Id));
            return new List<IWorkstationEnvironment> { availableEnv };
        }


        /// <summary>
        /// Checks run in order, and the first failure throws. A null object gives
        /// ArgumentNullException; a missing project DTO (a null Project included), a missing
        /// environment DTO, or a null or empty Id each give ArgumentException.
        /// </summary>
        public static void EnsureRestObjectValidation(this RestObject restObject)
        {
            if (restObject == null)
            {
                throw new ArgumentNullException("restObject");
            }

            var restProject = restObject.Project;
            var projectDTO = restProject?.ProjectDTO;

            if (projectDTO == null)
            {
                throw new ArgumentException("Ensure failed because the project property of rest object is not a valid rest project.");
            }

            var environmentDTO = restProject.EnvironmentDTO;
            if (environmentDTO == null)
            {
                throw new ArgumentException("Ensure failed because the environment property of rest object is not a valid rest environment.");
            }

            if (string.IsNullOrEmpty(restObject.Id))
            {
                throw new ArgumentException("Ensure failed because the id property of rest object is invalid.");

            }

        }

        /// <summary>
        /// A null Project still reaches the project overload, which returns null through its own
        /// null-conditional.
        /// </summary>
        private static string GetEnvironmentId(this RestObject restObject)
        {
            return restObject?.Project.GetEnvironmentId();
        }

        private static string GetEnvironmentId(this IWorkstationProject project)
        {
            return project?.Environment?.UniqueId;
        }
    }
}
