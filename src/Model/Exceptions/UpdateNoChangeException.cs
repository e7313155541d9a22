/*
 * Declares an exception type that adds no members beyond the standard constructor set, so callers
 * can catch this case by its type alone.
 */
using System;
using System.Runtime.Serialization;

namespace Workstation.Model.Exceptions
{
    [Serializable]
    public class UpdateNoChangeException : Exception
    {
        public UpdateNoChangeException()
        {
        }
        public UpdateNoChangeException(string message) 
            : base(message)
        {
        }
        public UpdateNoChangeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Rebuilds the exception from serialized data, as expected for a type marked Serializable.
        /// </summary>
        protected UpdateNoChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
