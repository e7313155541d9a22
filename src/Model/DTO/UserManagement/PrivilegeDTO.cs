/*
 * Describes a privilege whose equality and hash code depend only on Id. As a result, sets and
 * lookups treat two privileges with the same Id as one, whatever their name or category.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;
using System;
using System.Linq;

namespace Workstation.Model.DTO.UserManagement
{

    public class PrivilegeDTO : IEquatable<PrivilegeDTO>
    {
        public UserPrivilegeTypes Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsProjectLevelPrivilege { get; set; }
        
        /// <summary>
        /// Keeps only the first category; a null or empty array leaves Category null.
        /// </summary>
        public string[] Categories { set => Category = value?.FirstOrDefault(); }

        public string Category { get; private set; }

        public bool Equals(PrivilegeDTO other) {
            return other != null && other.Id == Id;
        }

        public override bool Equals(object obj) {
            return Equals(obj as PrivilegeDTO);
        }

        public override int GetHashCode() {
            return Id.GetHashCode();
        }
    }
}
