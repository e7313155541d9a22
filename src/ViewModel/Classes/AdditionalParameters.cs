/*
 * Stores values of any type in a string-keyed dictionary. The overloads without a key use the
 * short type name of T as the key, so types that share a name across namespaces share one slot.
 */
using System.Collections.Generic;

namespace Workstation.ViewModel.Classes
{
    public class AdditionalParameters
    {
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public virtual void AddParameter<T>(string parameterKey, T parameterValue)
        {
            // Indexer assignment replaces any value already stored under the key instead of
            // throwing on a duplicate.
            _parameters[parameterKey] = parameterValue;
        }

        public virtual void AddParameter<T>(T parameterValue)
        {
            string key = typeof(T).Name;
            this.AddParameter(key, parameterValue);
        }

        public virtual bool HasParameter(string parameterKey)
        {
            return _parameters.ContainsKey(parameterKey);
        }

        public virtual bool HasParameter<T>()
        {
            string key = typeof(T).Name;
            return this.HasParameter(key);
        }

        public virtual T GetParameter<T>(string parameterKey)
        {
            if (this.HasParameter(parameterKey))
            {
                // The unboxing cast throws if the stored value is not a T. A missing key yields
                // default(T) instead, e.g. 0 for int.
                return (T)_parameters[parameterKey];
            }

            return default(T);
        }

        public virtual T GetParameter<T>()
        {
            string key = typeof(T).Name;
            return this.GetParameter<T>(key);
        }
    }
}
