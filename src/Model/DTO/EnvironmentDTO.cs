/*
 * Describes a saved server connection, including server URL and port, credentials, authentication
 * mode, timestamps and remembered-login flags. It also offers JSON output, a URL check and value
 * equality over the connection fields.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.DTO
{
    public class EnvironmentDTO : ISessionDTO
    {
        private AuthenticationMode _authenticationMode;

        /// <summary>
        /// Both timestamps start at construction time.
        /// </summary>
        public EnvironmentDTO()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
        }

        /// <summary>
        /// Copies every field except ShouldRememberProjects, which stays false. With a null
        /// argument, all fields keep their type defaults, and the dates are not set to now.
        /// </summary>
        public EnvironmentDTO(EnvironmentDTO other)
        {
            if (other != null)
            {
                DateCreated = other.DateCreated;
                DateModified = other.DateModified;
                Id = other.Id;
                UserName = other.UserName;
                Port = other.Port;
                IServerName = other.IServerName;
                EncryptedPassword = other.EncryptedPassword;
                EnvironmentName = other.EnvironmentName;
                DossierServerURL = other.DossierServerURL;
                AuthenticationMode = other.AuthenticationMode;
                Status = other.Status;
                IsRememberMeChecked = other.IsRememberMeChecked;
            }
        }

        public int Id { get; set; }

        [JsonProperty("environmentName")]
        public string EnvironmentName { get; set; }

        /// <summary>
        /// The URL for the Grid Sever
        /// </summary>
        [JsonProperty("dossierServerURL")]
        public string DossierServerURL { get; set; }

        /// <summary>
        /// The IP Address for the Intelligence Server
        /// </summary>
        public string IServerName { get; set; }

        /// <summary>
        /// The port for the Intelligence server
        /// </summary>
        /// <example>34952</example>
        public int Port { get; set; }

        public string UserName { get; set; }

        public string EncryptedPassword { get; set; }

        [JsonProperty("authenticationMode")]
        public AuthenticationMode AuthenticationMode
        {
            get
            {
                // A value outside the enum, such as an unknown number from JSON, is replaced by
                // Standard on read, and that replacement is stored.
                if (!Enum.IsDefined(typeof(AuthenticationMode), _authenticationMode))
                {
                    _authenticationMode = AuthenticationMode.Standard;
                }

                return _authenticationMode;
            }

            set
            {
                _authenticationMode = value;
            }
        }

        [JsonProperty("dateCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty("dateModified")]
        public DateTime DateModified { get; set; }

        public ConnectionStatus Status { get; set; }

        public bool IsRememberMeChecked { get; set; }

        public bool ShouldRememberProjects { get; set; }

        /// <summary>
        /// Compares Id, name, server URL, server name, port, user name and encrypted password. It
        /// ignores the authentication mode, dates, status and flags.
        /// </summary>
        public override bool Equals(object obj)
        {
            var env = obj as EnvironmentDTO;

            if (env == null || Id != env.Id || EnvironmentName != env.EnvironmentName || DossierServerURL != env.DossierServerURL ||
                IServerName != env.IServerName || Port != env.Port || UserName != env.UserName || EncryptedPassword != env.EncryptedPassword)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Mixes Id (by its string form), name, URL, server name and port by shifting left one
            // bit and XORing. All of these are also compared in Equals, so equal environments hash
            // alike.
            return (((((1 << 1 ^ GetHashCode(Id.ToString())) << 1 ^
                            GetHashCode(EnvironmentName)) << 1 ^
                            GetHashCode(DossierServerURL)) << 1 ^
                            GetHashCode(IServerName)) << 1 ^ Port);
        }

        private int GetHashCode(string member)
        {
            // A null member contributes 1.
            return member != null ? member.GetHashCode() : 1;
        }

        public override string ToString()
        {
            // Returns this object as JSON, using the JsonProperty names where they are given.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Only DossierServerURL is checked, through IsValidUri. An invalid URL returns false, or
        /// throws an ArgumentException naming DossierServerURL when throwExceptionIfInvalid is
        /// true.
        /// </summary>
        public bool Validation(bool throwExceptionIfInvalid = false)
        {
            var valid = true;

            if (!DossierServerURL.IsValidUri())
            {
                valid = false;
                if (throwExceptionIfInvalid)
                {
                    throw new ArgumentException(Constants.INVALID_ENVIRONMENT_SERVER_URL_ERROR, nameof(DossierServerURL));
                }
            }

            return valid;
        }
    }
}
