namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// The connection test result values.
    /// </summary>
    public enum ConnectionTestResultValue
    {
        /// <summary>
        /// Connection tests passed, connection and projects loaded.
        /// </summary>
        AllTestPassed,
        /// <summary>
        /// Connection test result is unknown.
        /// </summary>
        Inconclusive,
        /// <summary>
        /// Intelligence Server is not accessible.
        /// </summary>
        IntelligenceServerNotAvailable,
        /// <summary>
        /// Projects could not be retrieved.
        /// </summary>
        ProjectsCouldNotBeRetrieved,
        /// <summary>
        /// Dossier Server is not accessible.
        /// </summary>
        RestServerNotAvailable,
        /// <summary>
        /// There are no projects in Intelligence Server
        /// </summary>
        NoProjectsFoundInSource,
        /// <summary>
        /// Session is no longer valid.
        /// </summary>
        InvalidSession,
        /// <summary>
        /// Fatal unknown error.
        /// </summary>
        UnknownError,
        /// <summary>
        /// Invalid credentials provided.
        /// </summary>
        InvalidCredentials,
        /// <summary>
        /// Dossier Server API is not supported by specified Intelligence Server.
        /// </summary>
        RestServerNotSupported,
        /// <summary>
        /// Current platform client build (Workstation for Windows) is no longer supported by the tested platform
        /// </summary>
        RestServerOutdated,
        /// <summary>
        /// The request has been aborted by the user.
        /// </summary>
        UserCanceledRequest,
        /// <summary>
        /// The type of authentication requires a password change by the user.
        /// </summary>
        NewPasswordRequiredToConnect,
        /// <summary>
        /// The maintainance mode is detected while connecting.
        /// </summary>
        MaintainanceModeNotSupported
    }
}
