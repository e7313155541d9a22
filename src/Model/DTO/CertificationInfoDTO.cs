/*
 * Certification state of an object. The certifier is built from JSON as a concrete UserDTO through
 * ConcreteConverter, then exposed as IOwner.
 */
using Newtonsoft.Json;
using System;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO
{
    public class CertificationInfoDTO
    {
        public bool Certified { get; set; }

        public DateTime DateCertified { get; set; }

        [JsonConverter(typeof(ConcreteConverter<UserDTO>))]
        public IOwner Certifier { get; set; }
    }
}
