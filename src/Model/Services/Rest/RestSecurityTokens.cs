using System.Net;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// Holds what one authenticated session needs to call the server again: the cookie set and the
    /// login token.
    /// </summary>
    public class RestSecurityTokens
    {
        /// <summary>
        /// Both values are stored as given, with no null check or copy, so a caller can pass null
        /// for either.
        /// </summary>
        public RestSecurityTokens(CookieCollection sessionCookies, string authenticationToken)
        {
            this.SessionCookies = sessionCookies;
            this.AuthenticationToken = authenticationToken;
        }
        /// <summary>
        /// Returns an instance of the cookies sent and expected back from the intelligence server
        /// </summary>
        /// <remarks>Do not use 'Headers.Add("Cookies, "cookies string")' to add the cookies as it bypasses the CookieCollection container and will not be added.</remarks>
        public CookieCollection SessionCookies { get; private set; }
        public string AuthenticationToken { get; private set; }
    }
}
