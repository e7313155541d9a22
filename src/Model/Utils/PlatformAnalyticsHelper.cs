/*
 * Builds the query URLs that open analytics dossiers for a project, a dossier, license usage and a
 * user's activity. Each public method checks its inputs and reduces the server URL to scheme, host
 * and port. It then fills a NameValueCollection of query parameters (dossier id, project id,
 * library URL, display options and, for filtered views, a filter key and value) and appends it to
 * the base address from Constants.PLATFORM_ANALYTICS_URL. The project and dossier methods share
 * GetPlatformAnalyticsUrl; the license and user activity methods build their URLs inline. Each
 * returns an empty string when the project id or server URL is blank or not an absolute URI.
 */
using System;
using System.Collections.Specialized;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Utils
{
    public static class PlatformAnalyticsHelper
    {
        #region REST Objects

        public static string GetProjectAnalyticsUrl(string dossierServerURL, string platformAnalyticsProjectId, RestProject sourceObject)
        {
            // A null source object is rejected before any other check, even when the project id is
            // blank and the result would be empty.
            sourceObject.EnsureObjectNotNull(nameof(sourceObject));

            string projectAnalyticsUrl = string.Empty;
            if (string.IsNullOrWhiteSpace(platformAnalyticsProjectId) == false)
            {
                string filterKey = Constants.PA_PROJECT_TELEMETRY_FILTER_KEY;
                string platformAnalyticsDossierId = Constants.PA_PROJECT_TELEMETRY_DOSSIER_ID;
                // Read straight from the object's Environment, while the dossier method looks it
                // up through GetEnvironment.
                string envMetadataId = sourceObject.Environment.MetaDataId;
                projectAnalyticsUrl = GetPlatformAnalyticsUrl(dossierServerURL, envMetadataId, sourceObject.Project.Id, sourceObject.Id, platformAnalyticsDossierId, platformAnalyticsProjectId, filterKey);
            }

            return projectAnalyticsUrl;
        }

        public static string GetDossierAnalyticsUrl(string dossierServerURL, string platformAnalyticsProjectId, RestObject sourceObject)
        {
            sourceObject.EnsureObjectNotNull(nameof(sourceObject));

            string dossierAnalyticsUrl = string.Empty;
            if (string.IsNullOrWhiteSpace(platformAnalyticsProjectId) == false)
            {
                // Filter is on dossier container
                string filterKey = Constants.PA_DOSSIER_TELEMETRY_FILTER_KEY;
                string platformAnalyticsDossierId = Constants.PA_DOSSIER_TELEMETRY_DOSSIER_ID;
                // Null when GetEnvironment does not return a RestEnvironment; string.Format then
                // leaves those segments of the filter value empty.
                string envMetadataId = (sourceObject.GetEnvironment() as RestEnvironment)?.MetaDataId;
                dossierAnalyticsUrl = GetPlatformAnalyticsUrl(dossierServerURL, envMetadataId, sourceObject.Project.Id, sourceObject.Id, platformAnalyticsDossierId, platformAnalyticsProjectId, filterKey);
            }

            return dossierAnalyticsUrl;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A new collection is built on every call, so the option GetLicenseAnalyticsUrl adds does
        /// not carry into later URLs.
        /// </summary>
        private static NameValueCollection GetDefaultGuiOptions()
        {
            return new NameValueCollection
            {
                { Constants.SHOW_FILTER_BAR, "false" },
                { "ui.navigation", "false" },
                { "app.isDemoApp", "true" },
                { "app.onboard.visibleTutorials", "0b0000" },
                { "feature.options.showTutorials", "false" },
                { "app.embedded", "true" },
                { "feature.dossier.readonly", "true" }
            };
        }

        private static string GetPlatformAnalyticsUrl(string dossierServerURL, string envMetadataId,
            string sourceObjectProjectId, string sourceObjectId, string platformAnalyticsDossierId, string platformAnalyticsProjectId, string platformAnalyticsFilterKey)
        {
            if(string.IsNullOrWhiteSpace(dossierServerURL) == false)
            {
                Uri serverUri = CreateUri(dossierServerURL);
                if (serverUri != null)
                {
                    // url scheme + host + port
                    string platformAnalyticsServerURLWithPort = serverUri.GetLeftPart(UriPartial.Authority);

                    // This filter is added to the filter value below
                    string paFilterId = Constants.PA_FILTER_ID;

                    // Constants.PLATFORM_ANALYTICS_URL is used as a format string whose {0} takes
                    // the scheme, host and port.
                    string platformAnalyticsBaseUrl = string.Format(Constants.PLATFORM_ANALYTICS_URL,
                                                                                    platformAnalyticsServerURLWithPort);


                    var customizationOptions = GetDefaultGuiOptions();
                    // The filter value repeats the environment, project and object ids twice: with
                    // E, P, O and filter id F it reads hE\:P\:O;F;E:P:O, the first group with
                    // escaped colons and the last with plain ones. The full library URL, path
                    // included, is passed as a parameter, while only its authority part feeds the
                    // base address.
                    var queryParameters = new NameValueCollection
                                                {
                                                    { Constants.OBJECT_ID, platformAnalyticsDossierId },
                                                    { Constants.PROJECT_ID, platformAnalyticsProjectId },
                                                    { Constants.LIBRARY_URL, dossierServerURL },
                                                    { Constants.FILTER_KEY, platformAnalyticsFilterKey },
                                                    { Constants.LIBRARY_URL_CUSTOMIZATION_OPTIONS, customizationOptions.ToQueryString() },
                                                    { Constants.FILTER_VALUES,  
                                                                string.Format("h{0}\\:{1}\\:{2};{3};{4}:{5}:{6}", envMetadataId, sourceObjectProjectId, sourceObjectId, 
                                                                    paFilterId, envMetadataId, sourceObjectProjectId, sourceObjectId)
                                                    },
                                                };

                    // The query string comes from the ToQueryString extension and is joined to the
                    // base with a single question mark.
                    return string.Format("{0}?{1}", platformAnalyticsBaseUrl, queryParameters.ToQueryString());
                }
            }
            return string.Empty;
        }
        #endregion

        #region License

        /// <summary>
        /// This method is used to generate the url that will render the license dossier
        /// </summary>
        public static string GetLicenseAnalyticsUrl(string dossierServerURL, string platformAnalyticsProjectId)
        {
            string licenseAnalyticsUrl = string.Empty;
            // Unlike the object methods, both inputs are checked here because no shared helper
            // does the server URL check.
            if (string.IsNullOrWhiteSpace(dossierServerURL) == false && string.IsNullOrWhiteSpace(platformAnalyticsProjectId) == false)
            {
                Uri serverUri = CreateUri(dossierServerURL);
                if (serverUri != null)
                {
                    // url scheme + host + port
                    string platformAnalyticsServerURLWithPort = serverUri.GetLeftPart(UriPartial.Authority);

                    string platformAnalyticsDossierId = Constants.PA_LICENSE_TELEMETRY_DOSSIER_ID;

                    var customizationOptions = GetDefaultGuiOptions();
                    // The only extra display option of the license view, which has no filter key
                    // or filter value.
                    customizationOptions.Add(Constants.TABLE_OF_CONTENTS_KEY, Constants.TABLE_OF_CONTENTS_VALUES);

                    var queryParameters = new NameValueCollection
                                                        {
                                                            { Constants.OBJECT_ID, platformAnalyticsDossierId },
                                                            { Constants.PROJECT_ID, platformAnalyticsProjectId },
                                                            { Constants.LIBRARY_URL, dossierServerURL },
                                                            { Constants.LIBRARY_URL_CUSTOMIZATION_OPTIONS, customizationOptions.ToQueryString() },
                                                        };

                    licenseAnalyticsUrl = string.Format("{0}?{1}", string.Format(Constants.PLATFORM_ANALYTICS_URL, platformAnalyticsServerURLWithPort), queryParameters.ToQueryString());
                }
            }

            return licenseAnalyticsUrl;
        }

        #endregion

        #region User Activity

        public static string GetUserActivityDossierUrl(string dossierServerURL, string platformAnalyticsProjectId, string envMetadataId, string userId)
        {
            string userActivityDossierAnalyticsUrl = string.Empty;
            // envMetadataId and userId are not checked, so blank ones give empty segments in the
            // filter value.
            if (string.IsNullOrWhiteSpace(dossierServerURL) == false && string.IsNullOrWhiteSpace(platformAnalyticsProjectId) == false)
            {
                Uri serverUri = CreateUri(dossierServerURL);
                if (serverUri != null)
                {
                    // url scheme + host + port
                    string platformAnalyticsServerURLWithPort = serverUri.GetLeftPart(UriPartial.Authority);

                    string platformAnalyticsDossierId = Constants.PA_USER_ACTIVITY_DOSSIER_ID;

                    var customizationOptions = GetDefaultGuiOptions();
                    // With environment E, user U and filter id T, the filter value reads
                    // hE\:U;T;E:U, the same shape as the object filter without the project and
                    // object parts.
                    var queryParameters = new NameValueCollection
                                                {
                                                    { Constants.OBJECT_ID, platformAnalyticsDossierId },
                                                    { Constants.PROJECT_ID, platformAnalyticsProjectId },
                                                    { Constants.LIBRARY_URL, dossierServerURL },
                                                    { Constants.FILTER_KEY, Constants.PA_USER_ACTIVITY_FILTER_KEY },
                                                    { Constants.LIBRARY_URL_CUSTOMIZATION_OPTIONS, customizationOptions.ToQueryString() },
                                                    { Constants.FILTER_VALUES,  
                                                                string.Format("h{0}\\:{1};{2};{3}:{4}", envMetadataId, userId, Constants.PA_USER_ACTIVITY_TELEMETRY_FILTER_ID,
                                                                                                                                                    envMetadataId, userId)
                                                    },
                                                };

                    userActivityDossierAnalyticsUrl = string.Format("{0}?{1}", string.Format(Constants.PLATFORM_ANALYTICS_URL, platformAnalyticsServerURLWithPort), queryParameters.ToQueryString());
                }
            }

            return userActivityDossierAnalyticsUrl;
        }

        #endregion

        #region Common
        private static Uri CreateUri(string serverURL)
        {
            Uri serverUri = null;
            // TryCreate leaves the out value null for a relative or malformed URL, which makes
            // callers return an empty string.
            Uri.TryCreate(serverURL, UriKind.Absolute, out serverUri);
            return serverUri;
        }
        #endregion
    }
}
