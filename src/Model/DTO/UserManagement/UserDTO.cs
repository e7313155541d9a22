/*
 * Carries a user account as JSON. Two JSON names map onto inherited members: "username" onto
 * Abbreviation and "fullName" onto Name. The password is kept only in encrypted form, and a
 * private getter decrypts it when the object is serialized. The copy constructor duplicates a user
 * and gives the copy its own membership list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Utils.Secure;

namespace Workstation.Model.DTO.UserManagement
{
    /// <summary>
    /// Transfer Object class for users
    /// </summary>
    public class UserDTO : EVRELORObjectDTO, IUserOrUserGroupDTO, IOwner
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        [JsonConstructor]
        public UserDTO(string Id ="", string Name ="")
        {
            // The parameter names match the properties, so Newtonsoft can bind id and name through
            // this JsonConstructor; both default to empty strings.
            this.Id   = Id;
            this.Name = Name;
        }

        [JsonProperty("username")]
        public string Login
        {
            // Login has no storage of its own; reads and writes go to the inherited Abbreviation.
            get { return Abbreviation; }
            set { Abbreviation = value; }
        }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// true if users can change account password
        /// </summary>
        [JsonProperty("passwordModifiable")]
        public bool IsPasswordModifiable { get; set; }

        /// <summary>
        /// true if for new account password needs to be set
        /// </summary>
        [JsonProperty("requireNewPassword")]
        public bool RequiresNewPassword { get; set; }

        
        [JsonProperty("standardAuth")]
        public bool UseStandardAuthentication { get; set; }

        [JsonProperty("fullName")]
        private string FullName
        {
            // This property is private, but JsonProperty makes Newtonsoft use it, so "fullName" in
            // the JSON reads and fills Name.
            get { return Name; }
            set { Name = value; }
        }

        // Passwords should not be exposed as texts
        [JsonIgnore]
        public string EncryptedPassword { get; set; }

        [JsonProperty("password")]
        private string Password
        {
            get
            {
                // With no encrypted password, an empty string is sent instead of trying to decrypt
                // null.
                if (EncryptedPassword == null)
                {
                    return "";
                }

                // Plain text exists only while this getter runs; there is no setter, so a password
                // in incoming JSON is not read into the object.
                return EncryptedPassword.Decrypt().SecureStringToString();
            }
        }
        
        public string DefaultEmailAddress { get; set; }

        public string Initials { get; set; }

        public List<UserGroupDTO> Memberships { get; set; }

        public UserOrGroupSourceDTO Source { get; set; }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="usr">Original user</param>
        public UserDTO(UserDTO usr)
        {
            // A null argument leaves the new user with default values instead of throwing.
            if (usr != null)
            {
                DateCreated          = usr.DateCreated;
                DateModified         = usr.DateModified;
                Id                   = usr.Id;
                Name                 = usr.Name;
                EncryptedPassword    = usr.EncryptedPassword;
                IsPasswordModifiable = usr.IsPasswordModifiable;
                RequiresNewPassword  = usr.RequiresNewPassword;
                Login                = usr.Login;
                DefaultEmailAddress  = usr.DefaultEmailAddress;
                IsEnabled            = usr.IsEnabled;
                UseStandardAuthentication = usr.UseStandardAuthentication;
                Initials             = usr.Initials;
                Source               = usr.Source;

                // Copies the list, not its items: the copy can add or remove groups on its own,
                // but both users share the same UserGroupDTO objects.
                if (usr.Memberships != null)
                    Memberships = new List<UserGroupDTO>(usr.Memberships);

                Version     = usr.Version;
                Description = usr.Description;
                Type        = usr.Type;
                Subtype     = usr.Subtype;
            }
        }
    }
}
