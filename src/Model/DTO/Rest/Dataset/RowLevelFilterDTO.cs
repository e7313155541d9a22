using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// Server security filter of user/{id}/locale GET request
    /// </summary>
    public class RowLevelFilterDTO : IJsonDataDTO
    {
        /// <summary>
        /// Empty model for testing and collection initialization
        /// </summary>
        private static RowLevelFilterDTO _empty;

        /// <summary>
        /// Root level filter
        /// </summary>
        [JsonProperty("root")]
        public RowLevelFilterRootDTO Root { get; set; }

        /// <summary>
        /// Content of filter = cube user defined xml
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// Returns server json data
        /// </summary>
        [JsonIgnore]
        public string Data { get; set; }

        /// <summary>
        /// Empty security filter instance. It's used for testing and collection.
        /// </summary>
        public static RowLevelFilterDTO Empty {
            get {
                // One shared instance; callers that change it change it for everyone.
                return _empty ?? (_empty = GetEmptyDTO());
            }
        }

        /// <summary>
        /// Create, intializes and returns new DTO instance in accordance with empty state.
        /// </summary>
        /// <returns><see cref="RowLevelFilterDTO"></see></returns>
        private static RowLevelFilterDTO GetEmptyDTO()
        {
            return new RowLevelFilterDTO()
            {
                Root = RowLevelFilterRootDTO.Default,
                Data = JsonConvert.SerializeObject(new
                {
                    root = RowLevelFilterRootDTO.Default
                })
            };
        }

        /// <summary>
        /// Checks for empty state.
        /// </summary>
        /// <returns><see cref="Boolean"></see>; true - object is empty.</returns>
        public bool IsEmpty()
        {
            // A missing root counts as empty.
            return Root?.IsEmpty() ?? true;
        }
    }
}
