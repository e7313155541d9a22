/*
 * Lets Json.NET take a per-type converter from a supplied factory: when a contract is resolved for
 * a type, the factory is asked first, and if it is absent or returns null the default resolution
 * applies, which includes a JsonConverter attribute on the type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Workstation.Utils
{
    public class GenericSerializationContract : DefaultContractResolver
    {
        private Func<Type, JsonConverter> _converterFactory;

        public GenericSerializationContract()
        {
        }

        public GenericSerializationContract(Func<Type, JsonConverter> converterFactory)
        {
            _converterFactory = converterFactory;
        }

        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (_converterFactory != null)
            {
                var converter = _converterFactory.Invoke(objectType);

                if (converter != null)
                {
                    return converter;
                }
            }
            
            return base.ResolveContractConverter(objectType);
        }


    }
}
