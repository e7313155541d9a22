using System;
using System.Runtime.Serialization;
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

        protected InvalidDossierOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = info.GetUInt32(nameof(ErrorCode));
        }

        public uint ErrorCode { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ErrorCode), ErrorCode);
        }
    }
}
