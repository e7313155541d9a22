using Newtonsoft.Json;
using System;
using System.Linq;
using Workstation.Model.DTO;
using Workstation.Model.Exceptions;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// A helper class to deserialize the error coming from the path rest/projects with the parameter
    /// minimalProperties=true and includeProjectStatus=false
    /// </summary>
    public class BulkRestError : RestError
    {
        [JsonProperty("objectID")]
        public string Id { get; set; }
    }

    #region Connection Tests Helper Classes

    /// <summary>
    /// Outcome of a connection test; the exception constructor starts at UnknownError and
    /// CreateFromException refines it.
    /// </summary>
    public class ConnectionTestResult
    {
        public ConnectionTestResult(ConnectionTestResultValue status, string message = "")
        {
            this.Status = status;
            this.ExceptionMessage = message;
            this.Tokens = null;
        }



        public ConnectionTestResult(RestSecurityTokens tokens)
        {
            this.Status = ConnectionTestResultValue.AllTestPassed;
            this.ExceptionMessage = string.Empty;
            this.Tokens = tokens;
        }

        public ConnectionTestResult(Exception exception)
        {
            this.Status = ConnectionTestResultValue.UnknownError;
            this.InnerException = exception;
            // Null exception leaves the message null, unlike the other constructors, which use an
            // empty string.
            this.ExceptionMessage = exception == null ? null : exception.Message;
        }

        public Exception InnerException { get; private set; }

        public RestSecurityTokens Tokens { get; private set; }

        public ConnectionTestResultValue Status { get; set; }
        public string ExceptionMessage { get; set; }
        /// <summary>
        /// Inconclusive counts as success alongside AllTestPassed.
        /// </summary>
        public bool IsSuccess
        {
            get { return Status == ConnectionTestResultValue.AllTestPassed || Status == ConnectionTestResultValue.Inconclusive; }
        }

        public static ConnectionTestResult CreateFromException(WorkstationWebException workstationWebEx)
        {
            var connTestResult = new ConnectionTestResult(workstationWebEx);

            //################################################################
            // Complete the initialization of the ConnectionTestResult
            //################################################################

            //First, we address cases where there's no REST server or it's missing required services
            //(we're not hitting any service registration endpoints, hence the use of the WorkstationError.Code)
            if (workstationWebEx.RestCode == null && workstationWebEx.Code == RestIServerErrorCode.UNKNOWN_CODE)
            {
                //If we reached here, that's because the server address the user entered is not that of a Rest API service host
                connTestResult.Status = ConnectionTestResultValue.RestServerNotSupported;
            }
            //Deal with CAS categories
            else
            {
                // Any REST code not listed keeps UnknownError from the constructor.
                switch (workstationWebEx.RestCode)
                {
                    case "ERR001":
                    case "ERR013":
                        connTestResult.Status = ConnectionTestResultValue.IntelligenceServerNotAvailable;
                        break;
                    //Intentionally allow the test to return an incorrect name / password when the CAS server credentials are NOT correct
                    case "ERR003":
                        //In previous versions disabled users with null password will receive 'new password required' exception but not with the below code
                        if (workstationWebEx.Code == RestIServerErrorCode.AUTH_FAILED_NEW_PASSWORD_REQD)
                        {
                            connTestResult.Status = ConnectionTestResultValue.NewPasswordRequiredToConnect;
                        }
                        else
                        {
                            connTestResult.Status = ConnectionTestResultValue.InvalidCredentials;
                        }
                        break;
                    //If we get an invalid session error, we know reached this point from a session config error
                    case "ERR012":
                        connTestResult.Status = ConnectionTestResultValue.InvalidSession;
                        break;
                    //If we get an error when attempting to retrieve the projects, that means the web server couldn't
                    //talk with the intelligence server
                    case "ERR010":
                        connTestResult.Status = ConnectionTestResultValue.ProjectsCouldNotBeRetrieved;
                        break;
                }
            }

            return connTestResult;
        }

        public static ConnectionTestResult CreateFromException(Exception exception)
        {
            return new ConnectionTestResult(exception);
        }
    }

    #endregion

    #region Request Body Helper Classes

    /// <summary>
    /// Body of the project settings request: the settings under "projectSettings", as the GET of
    /// the same path returns them.
    /// </summary>
    public class ProjectReference<T>
    {
        public ProjectReference(T projectSettings)
        {
            ProjectSettings = projectSettings;
        }

        [JsonProperty("projectSettings")]
        public T ProjectSettings { get; }
    }

    /// <summary>
    /// Body of the quota requests: the value under "size", as the quota GETs return it.
    /// </summary>
    public class Object<T>
    {
        public Object(T size)
        {
            Size = size;
        }

        [JsonProperty("size")]
        public T Size { get; }
    }

    #endregion
}
