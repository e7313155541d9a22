/*
 * Base object DTO read from JSON, with several write-only private setters that route alternate
 * JSON fields into public properties. Equals compares Id, Type, Subtype, ViewMedia, ExtendedType
 * and Version, and ignores names, dates and owner. GetHashCode uses a subset of those same fields,
 * so equal objects hash alike.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.Enums;
using Workstation.Model.Services.Converters;
using Workstation.Model.Utils;

namespace Workstation.Model.DTO
{
    public class EVRELORObjectDTO : IMSTRObject, IPreviewObjectDTO
    {
        public string Abbreviation { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public DateTime DateModified { get; set; }

        [JsonConverter(typeof(ConcreteConverter<Workstation.Model.DTO.UserManagement.UserDTO>))]
        public IOwner Owner { get; set; }

        public string Id { get; set; }

        public DateTime DateCreated { get; set; }

        public virtual ObjectType Type { get; set; }

        public virtual ObjectSubtype Subtype { get; set; }

        [JsonProperty("extType")]
        public virtual ExtendedType ExtendedType { get; set; }

        public string Version { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        public ViewMedia ViewMedia { get; set; }

        [JsonProperty("hidden")]
        public bool Hidden { get; set; }

        public AncestorDTO[] Ancestors { get; set; }

        [JsonProperty("acg")]
        public int AccessControl { get; set; }

        /// <summary>
        /// Turns the raw acg number into AccessControlGroup by passing its decimal string to
        /// EnumHelper. This property is skipped when writing JSON.
        /// </summary>
        [JsonIgnore]
        public AccessControlGroup ACG
        {
            get
            {
                return (AccessControlGroup)EnumHelper.GetEnumValue(AccessControl.ToString(), typeof(AccessControlGroup), true);
            }
        }

        public CertificationInfoDTO CertifyStatus { get; set; }

        /// <summary>
        /// JSON CertifiedInfo is stored in CertifyStatus. With no getter, it is not written back
        /// out.
        /// </summary>
        [JsonProperty]
        private CertificationInfoDTO CertifiedInfo { set { CertifyStatus = value; } }

        public string CoverPageUrl { get; set; }

        /// <summary>
        /// JSON iconPath is stored in CoverPageUrl. With no getter, it is not written back out.
        /// </summary>
        [JsonProperty("iconPath")]
        private string IconPath { set { CoverPageUrl = value; } }

        public override bool Equals(object obj)
        {
            var dto = obj as EVRELORObjectDTO;

            if (dto == null)
                return false;

            // The Ids must match by value, and two null Ids count as equal.
            if (dto.Id != Id || (dto.Id != null && !dto.Id.Equals(Id)))
                return false;

            if (Subtype != dto.Subtype || Type != dto.Type || ViewMedia != dto.ViewMedia || ExtendedType != dto.ExtendedType)
                return false;

            // For Version, null and empty count as the same; any other value must match exactly.
            if (string.IsNullOrEmpty(Version) != string.IsNullOrEmpty(dto.Version) || 
                (!string.IsNullOrEmpty(Version) && !Version.Equals(dto.Version)))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each step shifts left one bit and XORs in the next value. A null or empty Id
            // contributes 1, and the enums contribute their numeric values.
            return (((2 ^ (string.IsNullOrEmpty(Id) ? 1 : Id.GetHashCode())) << 1 ^ (int)Subtype) << 1 ^ (int)Type) << 1 ^ (int)ViewMedia;
        }
    }
}
