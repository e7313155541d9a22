/*
 * Carries one certificate's details from the server and maps the notValidBefore and notValidAfter
 * keys onto a DateTime validity window.
 */
using Newtonsoft.Json;
using System;

namespace Workstation.Model.DTO
{
    public class CertificateDTO
    {
        public string CertificateType { get; set; }
        public string Id { get; set; }
        public string IssuerName { get; set; }

        /// <summary>
        /// The JSON key notValidAfter lands here, so ExpiryDate is the end of the validity window.
        /// </summary>
        [JsonProperty("notValidAfter")]
        public DateTime ExpiryDate { get; set; }

        [JsonProperty("notValidBefore")]
        public DateTime NotValidBefore { get; set; }

        public string SigAlg { get; set; }
        public string SubjectName { get; set; }

        [JsonProperty("uniqueCertificateId")]
        public string UniqueCertId { get; set; }
    }

}
