/*
 * A library shortcut entry. The JSON fields sharedTime, lastViewedTime and lastModifiedTime map to
 * the matching Date properties.
 */
using Newtonsoft.Json;
using System;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO
{
    public class LibraryShortcutDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public string ProjectId { get; set; }

        [JsonProperty("sharedTime")]
        public DateTime DateShared { get; set; }

        [JsonProperty("lastViewedTime")]
        public DateTime DateViewed { get; set; }

        [JsonProperty("lastModifiedTime")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// The target object is built as a concrete EVRELORObjectDTO through ConcreteConverter.
        /// </summary>
        [JsonProperty("target")]
        [JsonConverter(typeof(ConcreteConverter<EVRELORObjectDTO>))]
        public EVRELORObjectDTO EVRELORObjectDTO { get; set; }
    }
}
