using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// Manually defined json type.
    /// </summary>
    public class AttributeElementsDTO : IPaginationJsonDataDTO
    {
        /// <summary>
        /// Page size reported with the element page; the element content itself is carried raw in
        /// Data rather than being deserialized here.
        /// </summary>
        [JsonProperty("size")]
        public int Size { get; set; }

        /// <summary>
        /// Backup solution in case cell count exceeded the current cap in SDK and we cannot handle avoid it
        /// when handling .txt file then
        /// This property would be set in <see cref="Workstation.ServiceContracts.Rest.Base.Resource.ProcessRequest{U}(System.Net.Http.HttpResponseMessage)"/> manually
        /// when got the raw text from <see cref="IPaginationJsonDataDTO.IsContentTypeText"/>
        /// </summary>
        [JsonIgnore]
        public string Data { get; set; }

        /// <summary>
        /// Wraps Data as raw JSON so serialization writes it verbatim; a null or non-JSON Data
        /// would produce invalid output.
        /// </summary>
        [JsonProperty("elements")]
        public JRaw Elements => new JRaw(Data);
    }
}
