using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest
{
    /// <summary>
    /// Typed view over the raw JSON in Data.
    /// </summary>
    public class JsonDataDTO<T> : JsonDataDTO where T : class 
    {
        /// <summary>
        /// Object model instance with data from CompleteJsonData string
        /// </summary>
        private T _instance;

        /// <summary>
        /// Get created instance from data
        /// </summary>
        public T Instance {
            get {
                // Parsed once, on first read; changing Data afterwards does not refresh an
                // instance already built.
                if (_instance == null && !string.IsNullOrEmpty(Data)) {
                    _instance = JsonConvert.DeserializeObject<T>(Data);
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }
    }

    /// <summary>
    /// Simple class for storing json response data
    /// </summary>
    public class JsonDataDTO : IJsonDataDTO
    {
        public string Data
        {
            get;
            set;
        }
    }
} 
