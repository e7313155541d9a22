/*
 * Copies non-empty project and environment names into an exception's Data under the shared keys.
 * The indexer replaces existing entries, so unlike Data.Add it does not throw when a key is
 * already present.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Exceptions;

namespace Workstation.Model.Extensions
{
    public static class ExceptionExtensions
    {
        public static void AddExceptionDetails(this Exception ex, EnvironmentDTO envDTO, ProjectDTO projectDTO = null)
        {
            if (!String.IsNullOrEmpty(projectDTO?.Name))
            {
                ex.Data[ExceptionsConstants.PROJECT_NAME] = projectDTO.Name;
            }

            if (!String.IsNullOrEmpty(envDTO?.EnvironmentName))
            {
                ex.Data[ExceptionsConstants.ENVIRONMENT_NAME] = envDTO.EnvironmentName;
            }
        }
    }
}
