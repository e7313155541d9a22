/*
 * A server name and port, read from the JSON fields server and port.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO
{
    public class IIServerDTO
    {
        [JsonProperty("server")]
        public string IServerName { get; set; }
        
        [JsonProperty("port")]
        public int Port { get; set; }
    }
}
