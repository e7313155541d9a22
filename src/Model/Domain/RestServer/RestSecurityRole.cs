/*
 * Represents a security role held under its environment's configuration project. A null
 * environment is accepted and leaves both Project and Environment null.
 */
using System;
using Workstation.Model.DTO;

namespace Workstation.Model.Domain.RestServer
{
    public class RestSecurityRole : RestObject
    {
        public RestSecurityRole(RestEnvironment environment, EVRELORObjectDTO evrelorObjectDTO) : base(environment?.ConfigurationProject, evrelorObjectDTO)
        {
            if (evrelorObjectDTO == null)
            {
                throw new ArgumentNullException(nameof(evrelorObjectDTO));
            }

            Environment = environment;
        }

        public RestEnvironment Environment { get; }
    }
}
