/*
 * Connects environment data to the script running in the embedded browser and sends environment
 * changes to that script. The constructor subscribes to ChangeEnvironmentMessage on the messenger,
 * and OnContextReleased removes the subscription. Each message is serialized to JSON and passed to
 * the page function "_EnvironmentHandler.ChangeEnvironmentMessage". The page reads
 * CurrentEnvironmentDto as JSON synchronously, or fetches the environment list asynchronously
 * through success and failure callbacks.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Infrastructures;
using Workstation.Model.Services;
using Workstation.ViewModel.Services;
using Newtonsoft.Json;
using Workstation.Model.Enums;
using System.Linq;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Extensions;
using Workstation.Model.DTO;
using CefSharp;
using Workstation.ViewModel.Widgets;
using System;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class EnvironmentHandler : WebBrowserHandlerBase
    {
        private readonly IMessenger _messenger;
        private readonly IEnvironmentService _environmentService;

        public EnvironmentHandler(IMessenger messenger, IEnvironmentService environmentService)
        {
            _messenger = messenger;
            _environmentService = environmentService;
            // From this point until OnContextReleased, every ChangeEnvironmentMessage sent on the
            // messenger reaches the page.
            _messenger.Register<ChangeEnvironmentMessage>(this, TriggerEvent);
        }        

        public override void OnContextReleased()
        {
            _messenger.Unregister(this);            
        }

        private void TriggerEvent(ChangeEnvironmentMessage message)
        {
            // Ignoring reference loops drops back-references instead of throwing when the message
            // graph contains cycles.
            var jsonString = JsonConvert.SerializeObject(message, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            // The call is not awaited, so the messenger thread is never blocked. A script failure
            // only reaches the logger and is not passed back to the sender.
            EvaluateScriptAsync(string.Format("_{0}.{1}", "EnvironmentHandler", "ChangeEnvironmentMessage"), jsonString).RunAsyncNoAwait(ex =>
            {
                _logger.Error("Unexpected error happened triggering the event", ex);
            });
        }

        public override string HandlerRegisterName => "environmentHandler";

        public EnvironmentDTO CurrentEnvironmentDto { get; set; }

        public string GetCurrentEnvironment()
        {
            // When CurrentEnvironmentDto has not been set, Json.NET returns the text "null".
            return JsonConvert.SerializeObject(CurrentEnvironmentDto);
        }

        /// <summary>
        /// This is async void because the page calls it and gets its answer through the callbacks
        /// that Promise invokes, not through a return value.
        /// </summary>
        public async void GetAvailableEnvironments(IJavascriptCallback successCallback, IJavascriptCallback failureCallback)
        {
            await Promise(successCallback, failureCallback, async () => {

                var environments = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
                // Only the values of the returned collection are serialized, and their keys are
                // dropped.
                var envInfo = environments.Select(x => x.Value).ToList();

                var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
                // EnvInfoSerializationConverter decides the JSON shape of each environment entry.
                settings.Converters.Add(new EnvInfoSerializationConverter());

                return JsonConvert.SerializeObject(envInfo, settings);
            });            
        }        
    }
}
