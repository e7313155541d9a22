using GalaSoft.MvvmLight;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// Error codes reported by the server's REST interface; most are negative 32-bit values, so the
    /// enum stays int-based.
    /// </summary>
    public enum RestIServerErrorCode
    {
        /// <summary>
        /// Restful interface connection failed, unknown error
        /// </summary>
        UNKNOWN_CODE = 0x00000000,

        /// <summary>
        /// Check if the service url is correct
        /// </summary>
        INVALID_URL_PATH = 0x00000002,

        /// <summary>
        /// Numbered below INVALID_URL_PATH though declared after it; the values, not declaration
        /// order, are what get compared.
        /// </summary>
        UNEXPECTED_HTML_RESPONSE = 0x00000001,

        /// <summary>
        /// Small positive codes sit beside the large negative ones; parsing must keep the sign of
        /// the incoming number.
        /// </summary>
        CLOUD_INVALID_PERMISSIONS = 146,

        CLOUD_INVALID_ENV_ID = 220,

        CLOUD_ENV_NOT_FOUND = 222,

        /// <summary>
        /// An object with the given name already exists.
        /// </summary>
        OBJECT_ALREADY_EXISTS = -2147217373,

        /// <summary>
        /// Same value as the standard Win32 E_INVALIDARG HRESULT, 0x80070057.
        /// </summary>
        INCORRECT_PARAMETERS = -2147024809,

        /// <summary>
        /// Session handler is not found on server.
        /// </summary>
        INVALID_SESSION = -2147206924,

        /// <summary>
        /// Intelligence Server is not available or doesn't response.
        /// </summary>
        ISERVER_NOT_AVAILABLE = -2147207418,

        /// <summary>
        /// XML parsing error.
        /// </summary>
        XML_SYNTAX_ERROR = -2147209160,

        /// <summary>
        /// The user could not be authenticated
        /// </summary>
        AUTH_FAILED_NEW_PASSWORD_REQD = -2147216960,

        /// <summary>
        /// Authentication Failure
        /// </summary>
        LOGIN_FAILURE = -2147216959,

        /// <summary>
        /// the object (%s) is not found in the repository.
        /// </summary>
        OBJECT_NOT_FOUND = -2147216373,

        /// <summary>
        /// The object retrieved does not have the expected type.
        /// </summary>
        NOT_EXPECTED_TYPE = -2147010107,

        /// <summary>
        /// Not a logged in session.
        /// </summary>
        NOT_LOGGED_IN = -2147209051,

        /// <summary>
        /// Intelligence Server failed to publish.
        /// </summary>
        NOT_PUBLISHED = -2147213459,

        /// <summary>
        /// Unspecified error, taken as the standard Win32 E_FAIL HRESULT, 0x80004005; the code
        /// does not show the number the server sends.
        /// </summary>
        UNSPECIFIED = -2147467259,

        /// <summary>
        /// Its value lies below the Int32 range of the other negative codes but still fits in int.
        /// </summary>
        UNPUBLISH_NONPUBLISH = -2147464989,

        /// <summary>
        /// Intelligence Server is not connected.
        /// </summary>
        NOT_CONNECTED = -123456789,

        /// <summary>
        /// Last member carries no trailing comma; adding one after it needs a comma here.
        /// </summary>
        INSUFFICIENT_PRIVILEGE_CERTIFY = -2147202273
    }
}
