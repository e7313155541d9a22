/*
 * Represents a user group with its memberships, members and source. Deserialization uses the
 * constructor that takes an id and a name, and a second constructor copies another group's fields.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.UserManagement
{
    public class UserGroupDTO : EVRELORObjectDTO, IUserOrUserGroupDTO
    {
        /// <summary>
        /// Parameter names match the JSON keys Id and Name so Json.NET binds them; missing values
        /// default to "".
        /// </summary>
        [JsonConstructor]
        public UserGroupDTO(string Id = "", string Name = "")
        {
            this.Id = Id;
            this.Name = Name;
        }

        public List<UserGroupDTO> Memberships { get; set; }

        public List<IUserOrUserGroupDTO> Members { get; set; }

        public UserOrGroupSourceDTO Source { get; set; }

        /// <summary>
        /// Copies the scalar fields and memberships; Members and Source are not copied, and a null
        /// group leaves every field at its default.
        /// </summary>
        public UserGroupDTO(UserGroupDTO userGroup)
        {
            if (userGroup != null)
            {
                DateCreated = userGroup.DateCreated;
                DateModified = userGroup.DateModified;
                Id = userGroup.Id;
                Name = userGroup.Name;
                if (userGroup.Memberships != null)
                {
                    // A new list, so changes to the copy's list leave the original's untouched,
                    // while the group objects themselves are shared.
                    Memberships = new List<UserGroupDTO>(userGroup.Memberships);
                }
                Version = userGroup.Version;
                Description = userGroup.Description;
                Type = userGroup.Type;
                Subtype = userGroup.Subtype;
            }
        }
    }
}
