/*
 * Holds the server's status payload; the JSON key iServerVersion is parsed into a Version rather
 * than kept as text.
 */
using Newtonsoft.Json;
using System;

namespace Workstation.Model.DTO
{
	public class ApiStatusDTO
	{
		public string UpSince { get;set; }
		public string UpTime { get;set; }
		public string UpTimeText { get;set; }
		public string WebVersion { get; set; }
		public string BaseURI { get; set; }

		[JsonProperty("iServerVersion")]
		public Version ServerVersion { get; set; }
	}
}
