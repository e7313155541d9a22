/*
 * Limits serialization of environment objects to a fixed set of property names, and routes
 * AuthenticationMode through EnumSerializeConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.DTO;

namespace Workstation.Model.Services.Converters
{
    /// <summary>
    /// Name: FileEnvSerializationContract
    /// Purpose: Serialize specific properties for Workstation Environment
    /// </summary>
    public class FileEnvSerializationContract : DefaultContractResolver
    {
        //const: property names in FileEnvResource/RestEnvironment
        string[] _propertiesToSerialize = new[] { "EnvironmentName", "DossierServerURL", "AuthenticationMode", "DateCreated", "DateModified" };
        /// <summary>
        /// One converter instance is reused for every AuthenticationMode contract this resolver
        /// creates.
        /// </summary>
        JsonConverter _enumToIntConverter = new EnumSerializeConverter();

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Names are compared ignoring case, so environmentName also passes; every other
            // property is dropped, for reading as well as writing.
            var properties = base.CreateProperties(type, memberSerialization).Where(p => _propertiesToSerialize.Contains(p.PropertyName, StringComparer.OrdinalIgnoreCase)).ToList();

            return properties;
        }

        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            // Only AuthenticationMode gets the custom converter; every other type keeps Json.NET's
            // default resolution.
            if (objectType == typeof(AuthenticationMode))
            {
                return _enumToIntConverter;
            }
            else
            {
                return base.ResolveContractConverter(objectType);
            }
        }
    }
}
