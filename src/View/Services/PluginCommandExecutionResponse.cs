/*
 * Turns whatever a plugin command returned into one object holding a resolved Uri, a boolean
 * result, a message, the selected object and the item key. Initialize runs from both constructors
 * that take arguments and branches on the runtime type of the response. An ExpandoObject is read
 * by key through HasProperty, and a PluginCommandExecutionResponseDTO is read through its typed
 * members. A bare bool becomes the result, and a PluginBroadcastMessage supplies only the message.
 * The setters are private, so values are fixed once construction ends; the parameterless
 * constructor leaves every property at its default.
 */
using System;
using System.Dynamic;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Extensions;

namespace Workstation.View.Services
{
    public class PluginCommandExecutionResponse
    {
        public PluginCommandExecutionResponse()
        {

        }
        public PluginCommandExecutionResponse(dynamic callResponse, PluginCommandExecutionMessage msg, string rootFolder, string pluginFolder)
        {
            Initialize(callResponse, msg, rootFolder, pluginFolder);
        }

        /// <summary>
        /// Used when there is no command message, so ItemKey and SelectedObject stay null and
        /// ConvertToUri receives empty strings for both folders.
        /// </summary>
        public PluginCommandExecutionResponse(dynamic callResponse)
        {
            Initialize(callResponse, null, string.Empty, string.Empty);
        }

        public IWorkstationObject SelectedObject { get; private set; }
        public Uri Uri { get; private set; }
        public object Message { get; private set; }
        public bool ReturnValue { get; private set; }
        public string ItemKey { get; private set; }

        void Initialize(dynamic callResponse, PluginCommandExecutionMessage msg, string rootFolder, string pluginFolder)
        {
            // This is set before the type check, so ItemKey comes from the message even for bool
            // and broadcast responses, and even when Initialize then throws.
            ItemKey = msg?.ItemKey;
            if (callResponse is ExpandoObject)
            {
                IDictionary<string, object> pluginResponse = (IDictionary<string, object>)callResponse;
                string prop = string.Empty;

                // Keys are matched ignoring case, so a plugin may return url or URL; the key
                // actually stored is returned because the indexer below needs it.
                prop = HasProperty(pluginResponse, "Url");

                if (prop != string.Empty)
                {
                    var url = pluginResponse[prop] as string;
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        Uri = url.ConvertToUri(rootFolder, pluginFolder);
                    }
                }

                prop = HasProperty(pluginResponse, "ResponseValue");
                if (prop != string.Empty)
                {
                    var responseValue = pluginResponse[prop] as bool?;
                    // Only a boxed true gives true. A boxed false compares unequal and gives
                    // false, and a value that is not a bool makes the as cast produce null, which
                    // also gives false.
                    ReturnValue = (responseValue == true) ? responseValue.HasValue : false;
                }

                prop = HasProperty(pluginResponse, "Message");
                if (prop != string.Empty)
                {
                    var message = pluginResponse[prop] as string;
                    Message = message;
                }

                // SelectedObject is copied only in this branch and the DTO branch; the bool and
                // broadcast branches leave it null.
                SelectedObject = msg?.SelectedObject;
            }
            else if (callResponse is PluginCommandExecutionResponseDTO)
            {
                // The method already return a valid response object
                PluginCommandExecutionResponseDTO pluginResponseDTO = callResponse as PluginCommandExecutionResponseDTO;
                var url = pluginResponseDTO.Url;
                if (!string.IsNullOrWhiteSpace(url))
                {
                    Uri = url.ConvertToUri(rootFolder, pluginFolder);
                }
                ReturnValue = pluginResponseDTO.ResponseValue;
                SelectedObject = msg?.SelectedObject;
            }
            else if (callResponse is bool)
            {
                ReturnValue = callResponse;
            }
            else if (callResponse is PluginBroadcastMessage)
            {
                PluginBroadcastMessage pluginBroadcastMessage = callResponse as PluginBroadcastMessage;
                Message = pluginBroadcastMessage.Message;
            }
            else
            {
                // Reached for a null response and for every type not tested above, a plain string
                // included.
                throw new InvalidOperationException("Unexpected result type");
            }
        }

        /// <summary>
        /// Returns the stored key whose name matches prop ignoring case, or an empty string when
        /// nothing matches or the matching entry holds null. Callers therefore treat a null value
        /// the same as a missing key. Any exception raised during the search also becomes an empty
        /// string.
        /// </summary>
        string HasProperty(IDictionary<string, object> callResponse, string prop)
        {
            try
            {
                var keyValuePairResult = callResponse.FirstOrDefault(i => i.Key.ToLower().Equals(prop, StringComparison.InvariantCultureIgnoreCase));
                if (keyValuePairResult.Value != null)
                {
                    return keyValuePairResult.Key;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        PluginCommandExecutionResponseDTO IsValidJSON(string browserResponse)
        {
            try
            {
                // Any deserialization error returns null instead of propagating.
                return JsonConvert.DeserializeObject<PluginCommandExecutionResponseDTO>(browserResponse);
            }
            catch
            {
                return null;
            }
        }
    }
}
