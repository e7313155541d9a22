/*
 * Describes a project with its owner, access group, status and timestamps. Equals and GetHashCode
 * use only Name and Id, so two projects with the same name and id are treated as the same even
 * when the other fields differ.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Services.Converters;
using Workstation.Model.Utils;

namespace Workstation.Model.DTO
{
    public class ProjectDTO : IContainerDTO
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string Description { get; set; }

        public Enums.ProjectStatus Status { get; set; }

        [JsonConverter(typeof(ConcreteConverter<UserDTO>))]
        public IOwner Owner { get; set; }

        [JsonProperty("acg")]
        public int AccessControl { get; set; }

        /// <summary>
        /// Turns the raw acg number into AccessControlGroup by passing its decimal string to
        /// EnumHelper. This property is not serialized.
        /// </summary>
        [JsonIgnore]
        public Enums.AccessControlGroup ACG
        {
            get
            {
                return (Enums.AccessControlGroup)EnumHelper.GetEnumValue(AccessControl.ToString(), typeof(Enums.AccessControlGroup), true);
            }
        }

        [JsonProperty("platformAnalytics")]
        public bool IsPlatformAnalytics { get; set; }

        /// <summary>
        /// Both timestamps default to the time the object is created.
        /// </summary>
        public DateTime DateModified { get; set; } = DateTime.Now;

        public DateTime DateCreated { get; set; } = DateTime.Now;

        public ProjectDTO()
        {
            // set default values to be able to pass initial state of project DTO
            // to validation, 'cause if these values are null, validation will not
            // work
            Name = string.Empty;
            Description = string.Empty;
        }

        public string Version { get; set; }

        public override bool Equals(object obj)
        {
            var dto = obj as ProjectDTO;

            if (dto == null)
                return false;

            // Name and Id must both match by value; the other fields are ignored.
            if (dto.Name != Name || dto.Id != Id || (dto.Id != null && !dto.Id.Equals(Id)))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Shifts the Name part left one bit and XORs in the Id part. A null or empty value
            // contributes 1, so Name "" hashes like Name null.
            return (2 ^ (string.IsNullOrEmpty(Name) ? 1 : Name.GetHashCode())) << 1 ^
                    (string.IsNullOrEmpty(Id) ? 1 : Id.GetHashCode());
        }
    }
}
