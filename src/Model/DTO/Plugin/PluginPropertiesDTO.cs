using System.Collections.Generic;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// DTO for the object <code>properties</code> defined for a plugin,
    /// currently this object contains only items (tabs) and may grow with new properties in future releases
    /// </summary>
    public class PluginPropertiesDTO
    {
        /// <summary>
        /// Tabs to be added to the object properties dialog
        /// </summary>
        public List<PluginPropertyTabDTO> Items { get; set; }
    }
}
