/*
 * Describes one RestEnvironment to the plugin's Javascript side. The second constructor copies the
 * id and name, turns the connection status into an integer, and turns the web and server versions
 * into strings.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils.Extensions;

namespace Workstation.Model.DTO.Plugin
{
    public class PluginEnvironmentInformationDTO
    {
        /// <summary>
        /// Stays 1 when the parameterless constructor is used or the JSON has no status; the
        /// environment constructor overwrites it.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; } = 1;

        /// <summary>
        /// Class Constructor
        /// </summary>
        public PluginEnvironmentInformationDTO() { }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="env">The RestEnvironment object</param>
        public PluginEnvironmentInformationDTO(RestEnvironment env)
        {
            env.EnsureObjectNotNull(nameof(env));
            Id = env.Id;
            Name = env.Name;
            Status = (int)env.GetConnectionStatus().Value;
            // A null ApiStatus or version gives an empty string, so neither version is null after
            // this constructor.
            WebVersion = env.ApiStatus?.WebVersion?.ToString() ?? String.Empty;
            ServerVersion = env.ApiStatus?.ServerVersion?.ToString() ?? String.Empty;
        }

        /// <summary>
        /// The environment's ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The environment's name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("webVersion")]
        public string WebVersion { get; set; }

        [JsonProperty("serverVersion")]
        public string ServerVersion { get; set; }
    }
}
