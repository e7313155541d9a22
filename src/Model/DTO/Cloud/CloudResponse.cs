/*
 * Wraps a Cloud REST reply whose Data payload has the generic type, and puts an error object into
 * RestError. JSON properties that match no member go into _additionalData. After deserializing,
 * the "error" entry is read first as one object with errorCode and errorMessage. If that throws
 * JsonSerializationException, it is read again as an array of such objects. If the second attempt
 * also fails, RestError gets UNKNOWN_CODE and the exception message, and the exception is
 * rethrown.
 */
using Workstation.Model.Services.Rest;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.Enums;
using System.Collections.Generic;
using System;

namespace Workstation.Model.DTO.Cloud
{
    /// <summary>
    /// Data transfer object(DTO) class to hold response from Cloud Rest
    /// </summary>
    /// <typeparam name="T">Cloud object type</typeparam>
    public class CloudResponse<T>
    {
        /// <summary>
        /// Anonymous JSON data retrieved from REST pool request.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

        /// <summary>
        /// Is succeed
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Generic payload
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// Rest error
        /// </summary>
        public RestError RestError { get; set; }

        /// <summary>
        /// Calls OnDeserialized methods.
        /// </summary>
        /// <param name="context">context</param>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalData != null)
            {
                JToken error = null;
                // HasValues is false for a primitive, an empty object or an empty array, so such
                // an "error" token leaves RestError unchanged.
                if (_additionalData.TryGetValue("error", out error) && error.HasValues)
                {
                    var errorData = error.ToString();
                    try
                    {
                        // An array in errorData makes this single-object read throw
                        // JsonSerializationException, which starts the array attempt below.
                        this.RestError = DeserializeError(errorData);
                    }
                    catch (JsonSerializationException)
                    {
                        try
                        {
                            this.RestError = DeserializeErrors(errorData);
                        }
                        catch(Exception ex)
                        {
                            // Keeps a RestError that is already set and overwrites only its code
                            // and message.
                            this.RestError = this.RestError ?? new RestError();
                            this.RestError.IServerCode = RestIServerErrorCode.UNKNOWN_CODE;
                            this.RestError.Message = ex.Message;

                           // Rethrowing after the fields are filled makes the whole
                           // deserialization fail.
                           throw;
                        }
                    }  
                }
            }
        }

        private RestError DeserializeErrors(string errorData)
        {
            // The template only gives the array's element shape, and the values come from
            // errorData.
            var iServerErrors = new[] { new { errorCode = RestIServerErrorCode.UNKNOWN_CODE, errorMessage = string.Empty }};
            iServerErrors = JsonConvert.DeserializeAnonymousType(errorData.ToString(), iServerErrors);
            var errorInfo = iServerErrors.FirstOrDefault();
            // The code comes from the first entry and all messages are joined with newlines, e.g.
            // entries "A" and "B" give the message "A\nB".
            return new RestError
            {
                IServerCode = errorInfo.errorCode,
                Message = string.Join("\n", iServerErrors.Select(e => e.errorMessage))
            };
        }

        private RestError DeserializeError(string errorData)
        {
            // The template only gives the object's shape, and each field's value is read from
            // errorData.
            var anonError = new { errorCode = RestIServerErrorCode.UNKNOWN_CODE, errorMessage = string.Empty} ;
            anonError = JsonConvert.DeserializeAnonymousType(errorData.ToString(), anonError);
            return new RestError
            {
                IServerCode = anonError.errorCode,
                Message = anonError.errorMessage
            };
        }
    }
}
