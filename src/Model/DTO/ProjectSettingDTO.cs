/*
 * A single project setting read from JSON as an id, a data type and a string value.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO
{
    public class ProjectSettingDTO
    {
        /// <summary>
        /// With no argument or null, all three properties keep their defaults. Otherwise Id,
        /// DataType and Value are copied from the given DTO.
        /// </summary>
        public ProjectSettingDTO(ProjectSettingDTO dto = null)
        {
            if (dto != null)
            {
                Id = dto.Id;
                DataType = dto.DataType;
                Value = dto.Value;
            }
        }

        [JsonProperty("id")]
        public ProjectSettingId Id { get; set; }

        [JsonProperty("dataType")]
        public SettingValueType DataType { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
