using Workstation.Model.Enums;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Sign-on reply whose Message holds the token on success.
    /// </summary>
    public class SSOToken : SSOResponseWrapper
    {
        /// <summary>
        /// Empty unless Code is Success, so a failure message is never returned as a token.
        /// </summary>
        public string Token { get { return (Code == SSOCode.Success) ? Message : string.Empty; } }
    }
}
