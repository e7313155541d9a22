/*
 * Represents a user under its environment's configuration project, keeping the user DTO alongside
 * the base DTO. Both arguments are required, but the base constructor runs before these checks, so
 * a null userDTO throws from there first.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;

namespace Workstation.Model.Domain.RestServer
{
    public class RestUser : RestObject
    {
        public RestUser(RestEnvironment environment, UserDTO userDTO) : base(environment?.ConfigurationProject, userDTO)
        {
            if (userDTO == null)
            {
                throw new ArgumentNullException(nameof(userDTO));
            }
            if (environment == null)
            {
                throw new ArgumentNullException(nameof(environment));
            }

            Environment = environment;
            UserDTO = userDTO;
        }

        public RestEnvironment Environment { get; }

        public UserDTO UserDTO { get; set; }
    }
}
