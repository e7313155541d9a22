/*
 * Fixed identities for the built-in Everyone group and Administrator user: each has an id, name,
 * abbreviation and subtype, plus a DTO built from those values. The DTOs are shared static
 * instances, so changing one of their properties changes it for every user of these constants.
 */
using Workstation.Model.DTO.UserManagement;
using Workstation.Model;

namespace Workstation.Utils
{
    public static class UserManagementConstants
    {
        /// <summary>
        /// Static readonly fields initialize in textual order, so these values must stay above
        /// EVERYONE_GROUP_DTO or the DTO would be built with null values.
        /// </summary>
        public static readonly string EVERYONE_GROUP_ID = "C82C6B1011D2894CC0009D9F29718E4F";
        public static readonly string EVERYONE_GROUP_NAME = "Everyone";
        public static readonly string EVERYONE_GROUP_ABBREVIATION = "default";
        public static readonly ObjectSubtype EVERYONE_GROUP_SUBTYPE = ObjectSubtype.Group;
        /// <summary>
        /// This DTO identifies the group only and is not bound to any server or session.
        /// </summary>
        public static readonly UserGroupDTO EVERYONE_GROUP_DTO = 
            new UserGroupDTO() { Id = EVERYONE_GROUP_ID, Name = EVERYONE_GROUP_NAME, Abbreviation = EVERYONE_GROUP_ABBREVIATION, Subtype = EVERYONE_GROUP_SUBTYPE };

        /// <summary>
        /// The same ordering rule applies: these fields must come before ADMINISTRATOR_USER_DTO.
        /// The name and abbreviation hold the same text.
        /// </summary>
        public static readonly string ADMINISTRATOR_USER_ID = "54F3D26011D2896560009A8E67019608";
        public static readonly string ADMINISTRATOR_USER_NAME = "Administrator";
        public static readonly string ADMINISTRATOR_USER_ABBREVIATION = "Administrator";

        public static readonly ObjectSubtype ADMINISTRATOR_USER_SUBTYPE = ObjectSubtype.User;
        /// <summary>
        /// Built once, in the static initializer, from the fields above.
        /// </summary>
        public static readonly UserDTO ADMINISTRATOR_USER_DTO = 
            new UserDTO() { Id = ADMINISTRATOR_USER_ID, Name = ADMINISTRATOR_USER_NAME, Abbreviation = ADMINISTRATOR_USER_ABBREVIATION, Subtype = ADMINISTRATOR_USER_SUBTYPE };
    }
}
