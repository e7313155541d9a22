/*
 * Passes plugin menu commands in both directions between the host and a page. Setting WindowId or
 * PluginId, or calling SetIds, subscribes to PluginCommandExecutionMessage under a token built
 * from the two ids. Each received message goes to the page's _MenuHandler.Trigger and waits in
 * _responses under its ItemKey. When the page replies through CommandCallback, the reply is
 * wrapped in a PluginCommandExecutionResponse and given to the original message. TriggerMenu works
 * the other way: the page names a menu key of the current plugin, the item runs on the dispatcher
 * against SelectedObject, and the page gets true or false.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model.Infrastructures;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.View.Services;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services.Menu;
using CefSharp;
using Workstation.Utils;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class MenuHandler : WebBrowserHandlerBase
    {
        private readonly IMessenger _messenger;
        private string _windowId;
        private string _pluginId;
        private readonly IPluginManager _pluginManager;
        /// <summary>
        /// Holds messages that are still waiting for a page reply, keyed by ItemKey. An entry
        /// leaves only when CommandCallback receives a non-null Response for it.
        /// </summary>
        private Dictionary<string, PluginCommandExecutionMessage> _responses = new Dictionary<string, PluginCommandExecutionMessage>();

        public MenuHandler(IMessenger messenger, IPluginManager pluginManager)
        {
            _messenger = messenger;
            _pluginManager = pluginManager;
        }

        private void RegisterMessages(string windowId, string pluginId)
        {
            string menuWindowUniqueId = PluginMenuDataItem.GetMenuWindowUniqueId(windowId, pluginId);
            // Any subscription under this token is removed first, so registering the same pair
            // twice leaves only one subscription.
            _messenger.Unregister<PluginCommandExecutionMessage>(this, menuWindowUniqueId, TriggerEvent);
            // The subscription is made only when at least one of the two ids is non-empty. If both
            // are empty, nothing is subscribed after the unregister.
            if (!string.IsNullOrEmpty(windowId) || !string.IsNullOrEmpty(pluginId))
            {
                _messenger.Register<PluginCommandExecutionMessage>(this, menuWindowUniqueId, TriggerEvent);
            }
        }

        private void TriggerEvent(PluginCommandExecutionMessage message)
        {
            if (message != null)
            {
                var jsonString = JsonConvert.SerializeObject(new
                {
                    event_name = message.Command,
                    item_key = message.ItemKey
                });

                EvaluateScriptAsync(string.Format("_MenuHandler.Trigger"), jsonString).RunAsyncNoAwait(ex =>
                {
                    _logger.Error("Unexpected error happened triggering the event", ex);
                    // When the script call fails, the message's error path runs as well as the
                    // logger, so the sender still learns of the failure.
                    message.ExecuteError(ex);
                });                

                // Only the first message for an ItemKey is stored. A later message with the same
                // key is still sent to the page, but the reply goes to the first one.
                if (!_responses.ContainsKey(message.ItemKey))
                {
                    _responses.Add(message.ItemKey, message);
                }
            }         
        }

        public override string HandlerRegisterName => "menuHandler";

        public string WindowId
        {
            get { return _windowId; }
            set
            {
                if (value != _windowId)
                {
                    // RegisterMessages runs before the field is assigned, so it receives the new
                    // value explicitly and pairs it with the other id as it currently stands.
                    RegisterMessages(value, PluginId);                    
                    _windowId = value;
                }
            }
        }

        public string PluginId
        {
            get { return _pluginId; }
            set
            {
                if (value != _pluginId)
                {
                    RegisterMessages(WindowId, value);
                    _pluginId = value;
                }
            }
        }

        /// <summary>
        /// Both ids are set with a single registration instead of one per setter. This runs even
        /// when the values are unchanged.
        /// </summary>
        public void SetIds(string windowId, string pluginId)
        {
            RegisterMessages(windowId, pluginId);
            _windowId = windowId;
            _pluginId = pluginId;
        }     

        public void CommandCallback(string key, dynamic resultObject)
        {
            // A blank key or a null result is ignored, and the pending entry stays.
            if (string.IsNullOrWhiteSpace(key) || resultObject == null)
            {
                return;
            }
            PluginCommandExecutionMessage originalMessage;
            if (_responses.TryGetValue(key, out originalMessage))
            {
                try
                {
                    // resultObject is dynamic. If it has no Response member, the runtime binder
                    // throws, and the catch below logs the error.
                    var innerResponseObject = resultObject.Response;
                    if (innerResponseObject != null)
                    {
                        var response = new PluginCommandExecutionResponse(innerResponseObject, originalMessage, _pluginManager.RootFolder, _pluginManager.AvailablePackages[originalMessage.PluginId].Folder);
                        // The entry is removed only after the callback succeeds. If the Response
                        // is null or an exception is thrown, the entry stays, so a later reply
                        // with the same key can still complete it.
                        originalMessage.ExecuteCallback(response);
                        _responses.Remove(key);
                    }
                }                    
                catch (System.Exception exception)
                {
                    _logger.Error("Unexpected error happened triggering the event", exception);
                }
            }
        }

        public IWorkstationObject SelectedObject { get; set; }

        public void TriggerMenu(string menuKey, IJavascriptCallback resolveCallback, IJavascriptCallback rejectCallback)
        {
            // The lookup is limited to the currently set PluginId. If no item is found, the page
            // is rejected with false.
            var menuItemDTO = _pluginManager.GetMenuItemDTO(PluginId, menuKey);
            if (menuItemDTO != null)
            {
                var menuItem = new PluginMenuDataItem(menuItemDTO.PackageId, string.Empty, Enums.MenuItems.NotSet, menuItemDTO, _messenger, _pluginManager.GetWindowInfoDTO(menuItemDTO.PackageId, menuItemDTO.WindowKey));

                // The context is updated before the command runs, so the command sees the current
                // SelectedObject.
                WorkstationDispatcher.Invoke(() =>
                {
                    menuItem.UpdateContext(SelectedObject);
                    menuItem.Command?.Execute(null);
                });                

                // Resolve reports true as soon as the item was found and invoked. It does not
                // carry the command's own outcome.
                InvokeCallback(resolveCallback, true);
            }
            else
            {
                InvokeCallback(rejectCallback, false);
            }
        }

        private void InvokeCallback(IJavascriptCallback callback, bool value)
        {
            // The page is not answered when the callback is missing or can no longer execute.
            // ExecuteAsync is not awaited.
            if (callback != null && callback.CanExecute)
            {
                var responseObject = new PluginCommandExecutionResponseDTO
                {
                    ResponseValue = value
                };

                var jsonString = JsonConvert.SerializeObject(responseObject);

                callback.ExecuteAsync(jsonString);
            }
        }
    }
}
