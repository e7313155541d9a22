/*
 * Reads an environment configuration whose platformAnalyticsEnvInfo field is itself a JSON string,
 * and unpacks it into two flat properties.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO
{
    public class EnvironmentConfigDTO
    {
        [JsonProperty("id")]
        public string MetaDataId { get; set; }

        public string PAConfigProjectId { get; set; }
        public string PAConfigEnvironmentUrl { get; set; }

        [JsonProperty("platformAnalyticsEnvInfo")]
        private string PlatformAnalyticsEnvInfo
        {
            // Json.NET passes the raw string to this write-only private setter, which parses it a
            // second time; a null string sets both the URL and the project id to null.
            set
            {
                var paInfo = value == null ? null : JsonConvert.DeserializeObject<PlatformAnalyticsEnvInfoDTO>(value);
                PAConfigEnvironmentUrl = paInfo?.EnvironmentURL;
                PAConfigProjectId = paInfo?.ProjectId;
            }
        }
    }

    public class PlatformAnalyticsEnvInfoDTO
    {
        [JsonProperty("environmentURL")]
        public string EnvironmentURL { get; set; }

        [JsonProperty("projectID")]
        public string ProjectId { get; set; }
    }
}
