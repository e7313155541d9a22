/*
 * Represents a security role within a project, with a text describing where it is inherited from.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Workstation.Utils;
using static System.String;

namespace Workstation.Model.DTO.UserManagement
{
    public class SecurityRoleAccessDTO : EVRELORObjectDTO
    {
        public bool Inherited { get; set; }

        /// <summary>
        /// When inherited, joins ancestor names with ", ", e.g. ancestors A and B give "A, B"; null
        /// Ancestors gives "".
        /// </summary>
        public string InheritanceDetails => Inherited ?
            Join(", ", Ancestors?.Select(a => a.Name).ToArray() ?? new string[0])
            : Empty;

        public SecurityRoleAccessDTO(EVRELORObjectDTO evrelorObjectDTO) {
            Name = evrelorObjectDTO.Name;
            Id = evrelorObjectDTO.Id;
            Description = evrelorObjectDTO.Description;
        }

        /// <summary>
        /// Marked so deserialization picks this constructor over the copying one.
        /// </summary>
        [JsonConstructor]
        public SecurityRoleAccessDTO() { }

    }
}
