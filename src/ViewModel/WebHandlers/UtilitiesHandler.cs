/*
 * Answers page requests for a localized help URL and for environment details serialized as JSON;
 * those details come from the environment service only when CurrentEnvironmentDto is set.
 */
using CefSharp;
using Newtonsoft.Json;
using System;
using System.Web;
using Workstation.Model.Domain;
using RestServer = Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.WebHandlers
{
    public class UtilitiesHandler : WebBrowserHandlerBase
    {
        private readonly IGlobalizationService _globalizationService;
        private readonly IEnvironmentService _environmentService;
        public UtilitiesHandler(IGlobalizationService globalizationService, IEnvironmentService environmentService)
        {
            _globalizationService = globalizationService;
            _environmentService = environmentService;
        }

        public override string HandlerRegisterName { get { return "utilitiesHandler"; } }
        public EnvironmentDTO CurrentEnvironmentDto { get; set; }

        public string GetHelpBaseUrl(string requestedLang = null)
        {
            // The locale choice, including the null default for requestedLang, is made by
            // HelpMenuHelper.
            var topic = HelpMenuHelper.ApplyLocaleToGetHelpURL(ExternalUrls.HELP_BASE_TOPIC, _globalizationService, requestedLang);
            return topic;
        }

        public async void GetEnvironmentInfo(IJavascriptCallback successCallback, IJavascriptCallback failureCallback)
        {
            // Without an environment, the success callback gets the default JSON at once; with
            // one, the lookup by Id runs inside Promise, which receives both callbacks.
            if (CurrentEnvironmentDto != null)
            {
                await Promise(successCallback, failureCallback, async () => { 
                    // A result of any other type becomes null through as, which gives the default
                    // JSON.
                    var environment = await _environmentService.GetEnvironment(CurrentEnvironmentDto.Id.ToString()) as RestServer.RestEnvironment;
                    return GetEnvironmentInfo(environment);
                });
            } else
            {
                await successCallback.ExecuteAsync(GetEnvironmentInfo((RestServer.RestEnvironment)null));
            }
        }

        private string GetEnvironmentInfo(RestServer.RestEnvironment restEnvironment)
        {
            // A null environment gives {"WebVersion":"0","BaseURL":""}; an environment with a
            // missing or blank ApiStatus.WebVersion still reports "0" but keeps its
            // DossierServerURL.
            var webVersion = "0";
            if (restEnvironment == null)
            {
                return GetEnvironmentInfo(webVersion, string.Empty);
            }
            if (!string.IsNullOrWhiteSpace(restEnvironment.ApiStatus?.WebVersion))
            {
                webVersion = restEnvironment.ApiStatus.WebVersion;
            }
            return GetEnvironmentInfo(webVersion, restEnvironment.EnvironmentDTO.DossierServerURL);
        }

        private string GetEnvironmentInfo(string webVersion, string baseURL)
        {
            return JsonConvert.SerializeObject(new { WebVersion = webVersion, BaseURL = baseURL });
        }
    }
}
