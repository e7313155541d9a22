using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Location of a plugin element: the section and the position within it
    /// </summary>
    /// <typeparam name="T">The section type</typeparam>
    public class PluginLocationDTO<T>
    {
        /// <summary>
        /// The section has no explicit JSON name, so it binds by the default name matching.
        /// </summary>
        public T Section { get; set; }

        /// <summary>
        /// An index of -1 means no position was given, both as the default and when the JSON leaves
        /// it out.
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; } = -1;
    }
}
