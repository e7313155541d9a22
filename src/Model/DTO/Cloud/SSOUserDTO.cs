/*
 * A single sign-on user profile filled from JSON by explicit field mappings, such as PersonID to
 * Id. The setters are private, so no code outside this class sets them.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Cloud
{
    public class SSOUserDTO
    {
        /// <summary>
        /// Joins the three name parts with single spaces. A null middle name formats as empty, so
        /// Ann and Lee with no middle name give "Ann  Lee", with two spaces.
        /// </summary>
        public string DisplayName { get { return string.Format("{0} {1} {2}", FirstName, MiddleName, LastName); } }

        [JsonProperty(PropertyName = "PersonID")]
        public int Id { get; private set; }

        [JsonProperty(PropertyName = "FirstName")]
        public string FirstName { get; private set; }

        [JsonProperty(PropertyName = "LastName")]
        public string LastName { get; private set; }

        [JsonProperty(PropertyName = "MiddleName")]
        public string MiddleName { get; private set; }

        [JsonProperty(PropertyName = "Email")]
        public string Email { get; private set; }
    }
}
