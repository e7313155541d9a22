using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;

namespace Workstation.Model.Extensions
{
    /// <summary>
    /// Helpers that build filtered environment copies and locate projects within an environment.
    /// </summary>
    public static class RestEnvironmentExtensions
    {
        /// <summary>
        /// Creates a shallow copy of the given environment and adds only the projects satisfying the childrenFilter to the returned clone.
        /// </summary>
        /// <param name="environment">The environment to clone</param>
        /// <param name="childrenFilter">the filter condition for the returned clone</param>
        /// <returns></returns>
        public static RestEnvironment CreateFilteredClone(this RestEnvironment environment, Predicate<RestProject> childrenFilter)
        {
            // A clone cannot be built without the DTO, so a missing DTO is reported as a null
            // environment.
            if (environment == null || environment.EnvironmentDTO == null)
            {
                throw new ArgumentNullException("environment");
            }
            if(childrenFilter == null)
            {
                throw new ArgumentNullException("childrenFilter");
            }

            // The clone shares the same DTO and child instances; only the Children list is new.
            RestEnvironment clone = new RestEnvironment(environment.EnvironmentDTO);
            // Children that are not RestProject reach the filter as null, so the predicate must
            // accept null. A null Children list passes null to AddRange.
            clone.Children.AddRange(environment.Children?.Where(p=>childrenFilter((p as RestProject))));
            return clone;
        }

        /// <summary>
        /// Gets the local Platform Analytics project instance.
        /// </summary>
        /// <param name="restEnv">The rest environment node, containing all of its projects.</param>
        /// <returns></returns>
        public static RestProject GetLocalPlatformAnalyticsProject(this RestEnvironment restEnv)
        {
            // Returns null for a null environment or one with no children, so callers must handle
            // a missing project.
            return restEnv == null || restEnv.AllChildren.Count == 0  
                    ? null : restEnv.AllChildren.FirstOrDefault(p => p.ProjectDTO.IsPlatformAnalytics);
        }
    }
}
