using System;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Cloud Management authentication settings
    /// Used for user name and password
    /// </summary>
    public class CloudManagementSettingsDTO
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public CloudManagementSettingsDTO()
        {
            // A new settings object is stamped with the local creation time until a sign-in date
            // is set.
            this.LastSignInDate = System.DateTime.Now;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public CloudManagementSettingsDTO(CloudManagementSettingsDTO other)
        {
            this.Email = other.Email;
            this.ServerURL = other.ServerURL;
            this.LastSignInDate = other.LastSignInDate;
            this.UserName = other.UserName;
            this.EncryptedPassword = other.EncryptedPassword;
        }

        /// <summary>
        /// User name for Cloud Identity
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Email for SSO
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Cloud management environment URL
        /// </summary>
        public string ServerURL { get; set; }

        /// <summary>
        /// Last sign in via cloud management
        /// </summary>
        public DateTime LastSignInDate { get; set; }

        /// <summary>
        /// Encrypted password
        /// </summary>
        public string EncryptedPassword { get; set; }
    }
}
