/*
 * Represents one feature flag from the server and maps the JSON keys name, enabled and internal
 * onto FeatureName, IsEnabled and IsInternal.
 */
using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO
{
	public class FeatureFlagDTO
	{
		public string Id { get; set; }

		[JsonProperty("name")]
		public string FeatureName { get; set; }

		public string Description { get; set; }

		[JsonProperty("enabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("internal")]
		public bool IsInternal { get; set; }

		public FeatureFlagStatus Status { get; set; }
	}
}
