using System;
using Workstation.Model.Enums;

namespace Workstation.Model.Exceptions
{
    /// <summary>
    /// Raised when a dossier operation asked for by the editor component cannot be done; its
    /// unsigned error code goes back to the component in the response.
    /// </summary>
    [Serializable]
    public class InvalidDossierOperationException : Exception, IOnetierException
    {
        public InvalidDossierOperationException(DossierErrorCode errorCode)
            : base(errorCode.ToString())
        {
            ErrorCode = (uint)errorCode;
        }

        public uint ErrorCode { get; }
    }
}
