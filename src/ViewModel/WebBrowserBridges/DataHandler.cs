/*
 * Browser bridge handler registered as "dataHandler" that keeps a name-to-value map of default
 * request headers. Adding rejects blank names or values and overwrites an existing name. Removing
 * rejects blank names. Unexpected errors are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Infrastructures;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class DataHandler : WebBrowserHandlerBase
    {
        public override string HandlerRegisterName
        {
            get { return "dataHandler"; }
        }

        public Dictionary<string, string> DefaultHeaders { get; } = new Dictionary<string, string>();

        public bool AddDefaultRequestHeader(string name, string value)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            try
            {
                // The indexer replaces a duplicate name instead of throwing, as Dictionary.Add
                // would.
                DefaultHeaders[name] = value;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Unexpected error happened adding header {name}", ex);
            }

            return false;
        }

        public bool RemoveDefaultRequestHeader(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            try
            {
                // Removing a name that is not present is not an error, so the method still returns
                // true.
                DefaultHeaders.Remove(name);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Unexpected error happened removing header {name}", ex);
            }

            return false;
        }
    }
}
