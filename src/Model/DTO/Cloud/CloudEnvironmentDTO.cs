using Workstation.Model.Enums;
using Workstation.Model.DTO.Cloud;
using Newtonsoft.Json;
using Workstation.Model.DTO.Rest;
using System;
using System.Runtime.Serialization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Workstation.Model.Services.Converters;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Environment DTO Class
    /// </summary>
    public class CloudEnvironmentDTO
    {
        /// <summary>
        /// Anonymous JSON data retrieved from REST pool request.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        /// <summary>
        /// Inner DTO for today logic
        /// </summary>
        private EnvironmentDTO _environmentDTO = new EnvironmentDTO();

        /// <summary>
        /// Constructor
        /// </summary>
        public CloudEnvironmentDTO()
        {

        }
        /// <summary>
        /// Constructor
        /// Build instance from other
        /// </summary>
        /// <param name="dto"></param>
        public CloudEnvironmentDTO(EnvironmentDTO dto)
        {
           this.EnvironmentDTO = dto;
        }

        /// <summary>
        /// Name of enterprise
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Region name
        /// </summary>
        public string RegionName { get; set; }

        /// <summary>
        ///  Environment type
        /// </summary>
        [JsonConverter(typeof(EnumSerializeConverter))]
        public CloudEnvironmentType EnvironmentType { get; set; }

        /// <summary>
        /// Environment provision state
        /// </summary>
        public string ProvisioningState { get; set; }

        /// <summary>
        /// State of environment
        /// </summary>
        [JsonConverter(typeof(EnumSerializeConverter))]
        public CloudEnvironmentState EnvironmentState { get; set; }

        /// <summary>
        /// Environment available time
        /// </summary>
        [JsonConverter(typeof(MillisDateTimeConverter))]
        public System.DateTime AvailableTime { get; set; }

        /// <summary>
        /// Environment configuration name from CRM
        /// </summary>
        public string ConfigurationDescription { get; set; }

        /// <summary>
        /// Environment daily cost money value
        /// </summary>
        public double? DailyCost { get; set; }

        /// <summary>
        /// Environment cost money value
        /// </summary>
        public double? Cost { get; set; }

        /// <summary>
        /// Cost until money value at moment
        /// </summary>
        public double? CostUntil { get; set; }

        /// <summary>
        /// CRM configuration id
        /// </summary>
        public int ConfigurationId { get; set; }

        /// <summary>
        /// Environment's onwer name
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Environment's onwer email
        /// </summary>
        public string OwnerEmail { get; set; }

        /// <summary>
        /// Creation time
        /// </summary>
        [JsonConverter(typeof(MillisDateTimeConverter))]
        public System.DateTime CreationTime { get; set; }

        /// <summary>
        /// Exception message for user
        /// </summary>
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Environment BU name
        /// </summary>
        public string BuName { get; set; }

        /// <summary>
        /// Environment build strategy
        /// </summary>
        public string Build { get; set; }

        /// <summary>
        /// LandingPageURL
        /// </summary>
        public string LandingPageURL { get; set; }

        /// <summary>
        /// Cloud environment machine-id
        /// </summary>
        [JsonProperty(PropertyName = "environmentId")]
        public int Id { get; set; }

        /// <summary>
        /// Inner DTO for today logic
        /// </summary>
        public EnvironmentDTO EnvironmentDTO {
            get {
                return _environmentDTO;
            }
            set {
                _environmentDTO = value;
            }
        }
        #region Json deserializing cutom methods
        /// <summary>
        /// Work with non-standard properties after deserilization from Cloud REST
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            string ISERVER_PURPOSE_TEXT = "i-server";
   
            // Every default below applies only when the payload carried fields the class does not
            // map; with no extension data the inner DTO keeps its prior values, including its
            // authentication mode.
            if(_additionalData != null)
            {
                var _DEFAULT_IServerPort = 34952;
                var _DEFAULT_IServerAddress = "localhost";
                // Cloud environments are always given standard authentication here, whatever the
                // inner DTO held before.
                _environmentDTO.AuthenticationMode = AuthenticationMode.Standard;

                // Anonymous template objects give DeserializeAnonymousType the shape to read, and
                // their values act as defaults for fields the JSON omits.
                var dossierConfiguration = new { DossierServerURL = string.Empty };
                // Instances that omit iServerPort come back with the default port from this
                // template.
                var instances = new[] { new { instancePublicIP = string.Empty, iServerPort = _DEFAULT_IServerPort, instancePurpose = string.Empty } };
                  
                if (_additionalData.ContainsKey("dossierConfiguration"))
                {
                    // A missing DossierServerURL inside the section comes back as an empty string,
                    // not null.
                    dossierConfiguration = JsonConvert.DeserializeAnonymousType(_additionalData["dossierConfiguration"].ToString(), dossierConfiguration);
                    _environmentDTO.DossierServerURL = dossierConfiguration.DossierServerURL;
                }

                if(_additionalData.ContainsKey("environmentName"))
                {
                    _environmentDTO.EnvironmentName = (string) _additionalData["environmentName"];
                }

                // Without an instance list, IServerName and Port keep whatever the inner DTO
                // already held.
                if(_additionalData.ContainsKey("instanceList"))
                { 
                   
                    instances = JsonConvert.DeserializeAnonymousType(_additionalData["instanceList"].ToString(), instances);
                    // An empty instance list also leaves the server name and port untouched.
                    if(instances.Count() > 0)
                    {
                        // Purpose matching is case-insensitive and by substring, so any purpose
                        // containing the tag qualifies; the first match wins.
                        var iServer = instances.Where(ci => ci.instancePurpose != null && ci.instancePurpose.ToLower().Contains(ISERVER_PURPOSE_TEXT)).FirstOrDefault();
                        // The server name is the matched instance's public IP, or the local address
                        // when no instance matches.
                        _environmentDTO.IServerName = iServer != null ? iServer.instancePublicIP : _DEFAULT_IServerAddress;
                        
                        if (iServer != null)
                        {                          
                            _environmentDTO.Port = iServer.iServerPort;
                        }
                        else
                        {                            
                            _environmentDTO.Port = _DEFAULT_IServerPort;
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Check equals instance by EnvironmentDTO, Id, Status and Availability fields comparison
        /// Notice that CloudEnvironmentDTO class object stores with meta data
        /// </summary>
        /// <param name="obj">other object</param>
        /// <returns>true if equals</returns>
        public override bool Equals(object obj)
        {
            // Equality covers the inner DTO, Id, state, type and availability time only; cost,
            // owner and the other listing fields are ignored.
            var dtoObject = obj as CloudEnvironmentDTO;
            if (dtoObject == null)
            {
                return false;
            }

            // object.Equals treats two null inner DTOs as equal and one null as unequal.
            if ((!object.Equals(this.EnvironmentDTO, dtoObject.EnvironmentDTO)) || (this.Id != dtoObject.Id))
            {
                return false;
            }

            if(this.EnvironmentState != dtoObject.EnvironmentState || this.EnvironmentType != dtoObject.EnvironmentType)
            {
                return false; 
            }

            // DateTime.Compare checks ticks only and ignores Kind, so the same tick count in local
            // and UTC counts as equal.
            if (DateTime.Compare(this.AvailableTime, dtoObject.AvailableTime) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calculate hashcode from EnvironmentDTO, EnvironmentState, EnvironmentType, Id
        /// Notice that CloudEnvironmentDTO class object stores with meta data
        /// </summary>
        /// <returns> calculated hashcode value </returns>
        public override int GetHashCode()
        {
            // The hash uses fewer fields than Equals, leaving out AvailableTime, so equal objects
            // still hash alike. A null inner DTO contributes 1.
            return ((((((1 << 1) ^ (this.EnvironmentDTO?.GetHashCode() ?? 1)) << 1) ^ this.Id) << 1) ^
                            (int)this.EnvironmentState) << 1 ^ (int)this.EnvironmentType;
        }
    }
}
