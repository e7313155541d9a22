/*
 * Fills a service type's display names and dependency lists from metadata keyed by type id, and
 * returns whether the id was found. An id that is not found falls back to the service's own name
 * and is logged as a warning.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.DTO;
using Common.Logging;
using Workstation.Model.DTO.Consul;

namespace Workstation.Model.Extensions
{
    public static class ServiceTypeDtoExtensions
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ServiceTypeDtoExtensions).FullName);

        public static bool UpdateServiceType(this ServiceTypeDto serviceTypeDto, Dictionary<int, ServiceTypeDto> metadataDictionary)
        {
            if (metadataDictionary == null)
            {
                throw new ArgumentNullException("metadataDictionary");
            }

            if (metadataDictionary.ContainsKey(serviceTypeDto.Id))
            {
                var metadataValue = metadataDictionary[serviceTypeDto.Id];
                // DisplayName falls back to the metadata Name when empty, and ShortName then falls
                // back to the DisplayName just set, so the order matters: metadata with
                // DisplayName "", Name "X" and no ShortName gives "X" for both.
                serviceTypeDto.DisplayName = !string.IsNullOrEmpty(metadataValue.DisplayName) ? metadataValue.DisplayName : metadataValue.Name;
                serviceTypeDto.ShortName = !string.IsNullOrEmpty(metadataValue.ShortName) ? metadataValue.ShortName : serviceTypeDto.DisplayName;
                // The three id lists are taken from the metadata entry as they are.
                serviceTypeDto.DependantTypeIds = metadataValue.DependantTypeIds;
                serviceTypeDto.StartWithTypeIds = metadataValue.StartWithTypeIds;
                serviceTypeDto.StopWithTypeIds = metadataValue.StopWithTypeIds;
                return true;
            }
            else
            {
                // The message lambda runs only when warnings are enabled.
                _logger.Warn(m => m("There is a service({0})'s type id({1}) missed in metaData. Then set the name to {2}.",
                    serviceTypeDto.Name, serviceTypeDto.Id, serviceTypeDto.Name));
                serviceTypeDto.DisplayName = serviceTypeDto.Name;
                serviceTypeDto.ShortName = serviceTypeDto.Name;
                // The dependency lists are not touched in this case.
                return false;
            }
        }
    }
}
