/*
 * Connects a browser-hosted plugin window with the rest of the workstation: JavaScript can read or
 * change the window title, close the window and broadcast to every handler registered under the
 * same plugin id. Incoming PluginCommandExecutionMessage commands are passed into the page by
 * asking _WindowObjectHandler.CanTrigger and then calling _WindowObjectHandler.Trigger. The
 * pending message is kept in _responses under a "windowId/pluginId/itemId" key until
 * CommandCallback delivers the page's answer. Messenger registrations use those ids as tokens and
 * are renewed whenever WindowId, PluginId or SetIds changes them. Closing consults the page's
 * OnClose first, and _skipOnClose stops that check from running again after CloseWindow.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CefSharp;
using GalaSoft.MvvmLight.Messaging;

using Newtonsoft.Json;

using Workstation.Model.Infrastructures;
using Workstation.View.Services;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class WindowObjectHandler : WebBrowserHandlerBase
    {
        private readonly IMessenger _messenger;
        private string _windowId;
        private string _pluginId;
        private string _itemId;
        private const string OnCloseMethodName = "OnClose";
        private const string CanTriggerMethodName = "CanTrigger";
        private const string OnPostMessageMethodName = "OnPostMessage";
        private const string TriggerMethodName = "Trigger";
        /// <summary>
        /// Set by CloseWindow, so the next OnClose returns false at once instead of asking the page
        /// again.
        /// </summary>
        private bool _skipOnClose;
        /// <summary>
        /// Holds commands waiting for an answer from the page; an entry is removed only when
        /// CommandCallback receives a non-null Response.
        /// </summary>
        private Dictionary<string, PluginCommandExecutionMessage> _responses = new Dictionary<string, PluginCommandExecutionMessage>();

        public WindowObjectHandler(IMessenger messenger)
        {
            _messenger = messenger;
        }

        public IWindowServiceProvider WindowServiceProvider { get; set; }

        public override string HandlerRegisterName => "windowObjectHandler";

        public string WindowId
        {
            get { return _windowId; }
            set
            {
                // Registers under the new window id with the current plugin and item ids before
                // storing it; assigning the same value does nothing.
                if (value != _windowId)
                {
                    RegisterMessages(value, PluginId, _itemId);
                    _windowId = value;
                }
            }
        }

        public string PluginId
        {
            get
            {
                return _pluginId;
            }
            set
            {
                if (value != _pluginId)
                {
                    RegisterMessages(WindowId, value, _itemId);
                    _pluginId = value;
                }
            }
        }

        /// <summary>
        /// Writes the fields directly, bypassing the property setters, and then registers once with
        /// all three ids.
        /// </summary>
        public void SetIds(string windowId, string pluginId, string itemId)
        {
            _windowId = windowId;
            _pluginId = pluginId;
            _itemId = itemId;
            RegisterMessages(windowId, pluginId, itemId);
        }

        public void SetTitle(string newTitle)
        {
            WindowServiceProvider.Title = newTitle;
        }

        public string GetTitle()
        {
            return WindowServiceProvider.Title;
        }

        public void CloseWindow()
        {
            // While IgnoreClose is true, nothing is sent and _skipOnClose stays false.
            if (!IgnoreClose)
            {
                _skipOnClose = true;
                var message = new GenericMessage<WindowActions>(WindowActions.Close);
                _messenger.Send(message, WindowId);
            }
        }

        /// <summary>
        /// Returns true after starting the page check without awaiting it, or false once
        /// CloseWindow has already run.
        /// </summary>
        public bool OnClose()
        {
            if (_skipOnClose)
            {
                return false;
            }
            HandleOnClose().RunAsyncNoAwait(ex => _logger.Error("Unexpected error happened triggering the event", ex));
            return true;
        }

        private async Task HandleOnClose()
        {
            try
            {
                var result = await TriggerJavaScript(OnCloseMethodName);
                // Any answer other than true, including a timeout, closes the window; true leaves
                // it open.
                if (!result)
                {
                    CloseWindow();
                }
            }
            catch (Exception ex)
            {
                // Any other error also closes the window, so a failing page script cannot keep it
                // open.
                _logger.Error(ex);
                CloseWindow();
            }
        }

        private async Task<bool> CanTrigger(string handler)
        {
            return await TriggerJavaScript(CanTriggerMethodName, handler);
        }

        private async Task<bool> TriggerJavaScript(string methodName, string args = null)
        {
            // The page gets two seconds to answer; a cancellation from the timeout counts as
            // false.
            var timeout = new TimeSpan(0, 0, 2);
            try
            {
                var response = await EvaluateScript(string.Format("_{0}.{1}", nameof(WindowObjectHandler), methodName), args, timeout);
                if (response == null)
                {
                    _logger.Info($"Couldn\'t evaluate script {methodName} with args: {args}");
                    return false;
                }
                // Counts as true only when evaluation succeeded and returned boolean true; a
                // result of any other type gives false.
                var result = response.Result as bool?;
                return response.Success && result == true;
            }
            catch (OperationCanceledException ex)
            {
                _logger.Info($"Couldn\'t evaluate script {methodName} with args: {args} in the allotted time ", ex);
                return false;
            }
        }

        private void TriggerEvent(PluginCommandExecutionMessage message)
        {
            if (message != null)
            {
                // Runs on the thread pool: the page is asked first whether it accepts the command.
                async Task ExecuteCommand()
                {
                    var canTrigger = await CanTrigger(message.Command);
                    if (canTrigger)
                    {
                        // The Trigger call is not awaited; its failure is logged and reported back
                        // through the message's ExecuteError.
                        EvaluateScriptAsync(string.Format("_{0}.Trigger", nameof(WindowObjectHandler)), JsonConvert.SerializeObject(new { name = message.Command, command = message.ItemKey }), null)
                            .RunAsyncNoAwait(ex =>
                            {
                                _logger.Error("Unexpected error happened triggering the event", ex);
                                message.ExecuteError(ex);
                            });

                        var uniqueId = GetUniqueId(WindowId, PluginId, message.ItemKey);
                        // Keys use message.ItemKey, the same key CommandCallback rebuilds; while a
                        // command with that key is still pending, a new message is not stored.
                        if (!(_responses.ContainsKey(uniqueId)))
                        {
                            _responses.Add(uniqueId, message);
                        }
                    }
                    else
                    {
                        // A command the page declines is answered at once with a response built
                        // from true.
                        message.ExecuteCallback(new PluginCommandExecutionResponse(true));
                    }
                }
                Task.Run(ExecuteCommand);
            }
        }
        private void RegisterMessages(string windowId, string pluginId, string itemId)
        {
            var uniqueId = GetUniqueId(windowId, pluginId, itemId);
            // Commands are registered under the combined id whenever either id is set; broadcasts
            // use the plugin id alone, so each handler with that plugin id receives them.
            if (!string.IsNullOrEmpty(windowId) || !string.IsNullOrEmpty(pluginId))
            {
                _messenger.Unregister<PluginCommandExecutionMessage>(this, uniqueId, TriggerEvent);
                _messenger.Register<PluginCommandExecutionMessage>(this, uniqueId, TriggerEvent);
            }
            if (!string.IsNullOrEmpty(pluginId))
            {
                _messenger.Unregister<PluginBroadcastMessage>(this, pluginId, ProcessPostMessage);
                _messenger.Register<PluginBroadcastMessage>(this, pluginId, ProcessPostMessage);
            }
        }

        private string GetUniqueId(string windowId, string pluginId, string itemId)
        {
            // With window "w", plugin "p" and item "i" the key is "w/p/i"; a blank item gives
            // "w/p".
            var pluginItemKey = string.IsNullOrWhiteSpace(itemId) ? string.Empty : $"/{itemId}";
            return $"{windowId}/{pluginId}{pluginItemKey}";
        }

        public void CommandCallback(string key, dynamic resultObject)
        {
            if (string.IsNullOrWhiteSpace(key) || resultObject == null)
            {
                return;
            }
            var uniqueId = GetUniqueId(WindowId, PluginId, key);
            PluginCommandExecutionMessage commandMessage;
            if (_responses.TryGetValue(uniqueId, out commandMessage))
            {
                try
                {
                    // Response is read dynamically; if the object has no such member, the binder
                    // throws, the error is logged and the entry stays pending, as it does for a
                    // null Response.
                    var response = resultObject.Response;
                    if (response != null)
                    {
                        PluginCommandExecutionResponse commandResponse = new PluginCommandExecutionResponse(response);
                        commandMessage.ExecuteCallback(commandResponse);
                        _responses.Remove(uniqueId);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Unexpected error happened triggering the event", ex);
                }
                return;
            }
        }

        public bool IgnoreClose { get; set; }

        public void OnPostMessage(object message)
        {
            var messageObject = new PluginBroadcastMessage(PluginId, message);
            // The handler is registered under this same PluginId token, so it receives its own
            // broadcast as well.
            _messenger.Send(messageObject, PluginId);
        }

        private void ProcessPostMessage(PluginBroadcastMessage message)
        {
            // The page's Trigger function receives a JSON object naming OnPostMessage and carrying
            // the broadcast payload.
            var javaScriptFunctionArguments = JsonConvert.SerializeObject(new { name = OnPostMessageMethodName, payload = message.Message });
            TriggerJavaScript(TriggerMethodName, javaScriptFunctionArguments)
                .RunAsyncNoAwait(ex => _logger.Error($"Unexpected error happened triggering the event {TriggerMethodName}, {OnPostMessageMethodName}", ex));
        }
    }
}
