/*
 * Carries a REST error as an exception. The RestError constructor builds the message and stores
 * the server error code and the REST code in Data, and Code and RestCode read them back. The
 * overload that takes an environment and a project chains to it and then adds their names. The
 * other constructors only set a message or an inner exception, so for them Code and RestCode find
 * no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Workstation.Model.DTO;
using Workstation.Model.Services.Rest;
using Workstation.Utils;

namespace Workstation.Model.Exceptions
{
    [Serializable]
    public class WorkstationWebException : Exception
    {
        public RestIServerErrorCode Code
        {
            get
            {
                RestIServerErrorCode code;
                // A missing key gives null, and a value that does not parse leaves code at the
                // enum's default, so Code does not throw in either case.
                Enum.TryParse(Data[ExceptionsConstants.ISERVER_CODE]?.ToString(), out code);
                return code;
            }
        }

        public string RestCode
        {
            get
            {
                // Null when the exception was not built from a RestError.
                return Data[ExceptionsConstants.ERROR_CODE]?.ToString();
            }
        }


        // constructor also sets specific data for exceptions.
        public WorkstationWebException(RestError status, List<string> additionalErrors = null)
            : base(GenerateRestErrorMessage(status.Message, additionalErrors))
        {
            // Data.Add throws on a duplicate key, so no later step may add these two keys again.
            Data.Add(ExceptionsConstants.ISERVER_CODE, status.IServerCode);
            Data.Add(ExceptionsConstants.ERROR_CODE, status.Code);
        }

        private static string GenerateRestErrorMessage(string message, List<string> additionalErrors)
        {
            if (additionalErrors.IsEmpty())
                return message;

            // Example: additional errors ["a", "b"] and message "m" give "a, b, m".
            return String.Format("{0}, {1}", String.Join(", ", additionalErrors), message);
        }

        /// <summary>
        /// Chains to the RestError constructor first, which adds only the two code keys, so the
        /// project and environment keys added here are new; null arguments are skipped.
        /// </summary>
        public WorkstationWebException(RestError status, EnvironmentDTO env, ProjectDTO project = null) : this(status)
        {
            if (project != null)
            {
                Data.Add(ExceptionsConstants.PROJECT_NAME, project.Name);
            }

            if (env != null)
            {
                Data.Add(ExceptionsConstants.ENVIRONMENT_NAME, env.EnvironmentName);
            }
        }

        // ExceptionFilter needs this constructor, as it has to handle all kinds of exceptions it also will have such overloads
        public WorkstationWebException()
        {
        }

        // for unrecognized errors we may use this simple message constructor
        public WorkstationWebException(string message)
            : base(message)
        {
        }

        public WorkstationWebException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        public WorkstationWebException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public WorkstationWebException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }

        protected WorkstationWebException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
