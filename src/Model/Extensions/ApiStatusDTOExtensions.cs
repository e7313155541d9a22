/*
 * Decides which features a server supports by comparing the server version and the parsed web
 * version against minimum versions. GetWebVersion turns the dotted WebVersion string into a
 * Version, and most checks build on it. Some checks treat a null status as supported, while others
 * run a null check first.
 */
using Common.Logging;
using System;
using Workstation.Model.DTO;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class ApiStatusDTOExtensions
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ApiStatusDTOExtensions).FullName);

        public static bool IsWebVersionSupported(this ApiStatusDTO apiStatus)
        {
            // Get web version

            return apiStatus.GetWebVersion() >= Constants.WEB_SERVER_MIN_VERSION;
        }

        public static bool IsTopologyVersionSupported(this ApiStatusDTO apiStatus)
        {
            // A null status counts as supported.
            return apiStatus == null || apiStatus.ServerVersion >= Constants.TOPOLOGY_MIN_SERVER_VERSION;
        }

        public static Version GetWebVersion(this ApiStatusDTO apiStatus)
        {
            apiStatus.EnsureObjectNotNull("apiStatus");

            // Example: "10.4" splits to ["10", "4"] and gives Version 10.4.
            var apiStatusVersions = apiStatus.WebVersion?.Split('.');

            // Get web version
            var validMajorVersion = int.TryParse(apiStatusVersions?[0], out var major);
            var validMinorVersion = int.TryParse(apiStatusVersions?.Length > 1 ? apiStatusVersions[1] : null, out var minor);

            // Parse failures are only logged and the failed part stays 0, so "10" gives Version
            // 10.0.
            if (!validMajorVersion || !validMinorVersion)
            {
                _logger.Error($"Error parsing the major / minor web version - {apiStatus.WebVersion}");
            }

            if (apiStatusVersions?.Length > 2)
            {
                var build = -1;
                if (int.TryParse(apiStatusVersions[2], out build))
                {
                    // A one-digit build is scaled by 100, so "10.4.1" gives build 100 while
                    // "10.4.12" gives 12. A build that does not parse falls through to a two-part
                    // Version.
                    if (apiStatusVersions[2].Length < 2)
                    {
                        build *= 100;
                    }
                    return new Version(major, minor, build);
                }
            }
            // A two-part Version has no build part and compares lower than the same version with
            // build 0, so 10.4 is less than 10.4.0.
            return new Version(major, minor);
        }

        public static bool IsCardsVersionSupported(this ApiStatusDTO apiStatus)
        {
            apiStatus.EnsureObjectNotNull("apiStatus");

            // Both the server version and the web version must reach the same minimum constant.
            return (apiStatus.ServerVersion >= Constants.CARDS_MIN_SERVER_VERSION &&
                    apiStatus.GetWebVersion() >= Constants.CARDS_MIN_SERVER_VERSION);
        }

        public static bool IsDataCubeVersionSupported(this ApiStatusDTO apiStatus)
        {
            apiStatus.EnsureObjectNotNull("apiStatus");

            // Returns false whenever the null check passes.
            return false;
        }

        public static bool IsHyperOfficeVersionSupported(this ApiStatusDTO apiStatus)
        {
            // A null status counts as supported; otherwise both the web version and the server
            // version must reach their own minimums.
            return apiStatus == null ||
                            (apiStatus.GetWebVersion() >= Constants.HYPER_OFFICE_MIN_WEBSERVER_VERSION &&
                             apiStatus.ServerVersion >= Constants.HYPER_OFFICE_MIN_ISERVER_VERSION);
        }
    }
}
