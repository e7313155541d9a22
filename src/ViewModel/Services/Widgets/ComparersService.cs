/*
 * Builds and caches IComparer instances that order WidgetCollectionDataItem<T> rows for browsing
 * widgets: rows are compared by group name first, and rows in the same group by a string key taken
 * from the item by a per-SortBy selector. GetBrowsingObjectsSortComparer is the entry point; it
 * looks in a cache keyed by the sort order and group-direction pair, and otherwise calls
 * GetBrowsingObjectsCustomComparer, which picks its selector through GetSortPropertySelector. The
 * selectors turn dates into fixed-width digit strings, certificates into letter-prefixed keys and
 * kinds into localized names, so that a plain string comparison gives the intended order; port
 * keys are compared as integers instead.
 */
using System;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Classes;
using Common.Logging;
using System.Collections;
using System.Collections.Generic;
using Workstation.Utils.Extensions;
using Workstation.Model.DTO;

namespace Workstation.ViewModel.Services.Widgets
{
    public class ComparersService : IComparersService
    {

        #region Public Properties

        /// <summary>
        /// Sort key used for the port of a service whose certificate discovery state is
        /// NotReachable, in place of its real port.
        /// </summary>
        private const string _certificateServiceNotReachableDiscoveryStateFakePort = ""; // because of ascending sorting we use this

        private readonly ILog _logger = LogManager.GetLogger(typeof(ComparersService).FullName);

        /// <summary>
        /// Static, so it is shared by all instances; it is resolved lazily by the getter below.
        /// </summary>
        private static ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// The getter falls back to ViewModelLocator.LocalizedConstants on first use and throws if
        /// that is also null; a value given to the public setter is used as is. In this class only
        /// SortObjectsByKind reads it.
        /// </summary>
        public static ILocalizedConstantsService LocalizedConstantsService
        {
            private get
            {
                if (_localizedConstantsService == null)
                {
                    _localizedConstantsService = ViewModelLocator.LocalizedConstants;

                    if (_localizedConstantsService == null)
                    {
                        throw new Exception("Failed to get the localized constants service");
                    }
                }
                return _localizedConstantsService;
            }
            set
            {
                _localizedConstantsService = value;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Cache of built comparers keyed by the sort order and the group-direction flag. It holds
        /// one comparer per key, which is replaced when a different item type asks for the same
        /// key.
        /// </summary>
        private readonly Dictionary<KeyValuePair<SortByOrder, bool>, IComparer> _browsingObjectsComparerDictionary =
            new Dictionary<KeyValuePair<SortByOrder, bool>, IComparer>();

        /// <summary>
        /// Maps each SortBy to a function that produces the string key compared within a group.
        /// Most selectors return null when the item is not of the type they expect, so such items
        /// get a null key. Dates use the yyyyMMddHHmmss format, whose fixed width and
        /// most-significant-first order make string order match time order.
        /// </summary>
        private readonly Dictionary<SortBy, Func<ISortableObject, string>> _sortPropertySelectorDictionary =
            new Dictionary<SortBy, Func<ISortableObject, string>>()
            {
                {
                    SortBy.ByServer, (dataObject) =>
                        ((dataObject as IWorkstationObject) is IWorkstationObject dataObjectWithEnv)  ? dataObjectWithEnv.GetEnvironment().Name : null
                },
                {
                    SortBy.ByProject, (dataObject) =>  (dataObject as IWorkstationObject)?.Project?.Name
                },
                {
                    SortBy.ByName, (dataObject) =>  dataObject.Name
                },
                {
                    SortBy.ByKind, ComparersService.SortObjectsByKind
                },
                {
                    SortBy.ByDateModified, (dataObject) =>
                         ((dataObject as IWorkstationObject) is IWorkstationObject dateModifiableDataObject) ?
                                dateModifiableDataObject.DateModified.ToString("yyyyMMddHHmmss") : null
                },
                {
                    SortBy.ByDateCreated, (dataObject) =>
                         ((dataObject as IWorkstationObject) is IWorkstationObject dataObjectWithDateCreated) ?
                                dataObjectWithDateCreated.DateCreated.ToString("yyyyMMddHHmmss") : null
                },
                {
                    SortBy.ByDateShared, (dataObject) =>
                         ((dataObject as IWorkstationObject) is IWorkstationObject dataObjectWithDateCreated) ?
                                dataObjectWithDateCreated.DateCreated.ToString("yyyyMMddHHmmss") : null
                },
                {
                    SortBy.ByOwner, (dataObject) =>
                         (dataObject as IWorkstationObject)?.Owner?.Name
                },
                {
                    SortBy.ByConnectionStatus, (dataObject) =>
                         ((dataObject as IWorkstationEnvironment) is IWorkstationEnvironment dataObjectWithStatus) ?
                            dataObjectWithStatus.Status.ToString() : null
                },
                {
                    SortBy.ByServerStatus, (dataObject) =>
                         (dataObject as CloudEnvironment)?.EnvironmentState.ToString()
                },
                {
                    SortBy.ByDateLastOpened, (dataObject) =>
                        ((dataObject as RestLibraryShortcut) is RestLibraryShortcut dataObjectHistory) ?
                            dataObjectHistory.DateViewed.ToString("yyyyMMddHHmmss") : null
                },
                {
                    SortBy.Certified, (dataObject) =>
                        ((dataObject as IHasCertification) is IHasCertification dataObjectCertification) ?
                            dataObjectCertification.CertificationObject?.IsCertified.ToString() : null
                },
                {
                    SortBy.ByServiceName, (dataObject) =>
                        (dataObject as ConsulTopologyCertificate)?.ParentDataObject.DisplayName.ToString()
                },
                {
                    SortBy.ByExpirationDate, (dataObject) =>
                    {
                        // The key is a status letter, then the expiry stamp, then the service
                        // display name; see GetSortableExpirationDateValue.
                        return GetSortableExpirationDateValue(dataObject as ConsulTopologyCertificate);
                    }
                },
                {
                    SortBy.ByNode, (dataObject) =>
                        ((dataObject as ConsulTopologyCertificate)?.ParentDataObject.ParentDataObject as ConsulTopologyNode)
                            ?.Address.ToString()
                },
                {
                    SortBy.ByPort, (dataObject) =>
                        GetPortBasedOnCertificateDiscoveryState((dataObject as ConsulTopologyCertificate)?.ParentDataObject as ConsulTopologyService)
                },
                {
                    SortBy.None, (dataObject) => string.Empty
                },
            };

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a comparer over WidgetCollectionDataItem&lt;T&gt;. Group names decide first, and
        /// that order is flipped when the pair's bool is false. Only ties within a group fall to
        /// the selected property, whose direction comes from SortByOrder.IsAscending instead. The
        /// two directions are therefore independent: groups can run descending while the items
        /// inside each group run ascending.
        /// </summary>
        private IComparer GetBrowsingObjectsCustomComparer<T>(KeyValuePair<SortByOrder, bool> sortOrderWithAscending) where T : ISortableObject
        {
            var sortValue = sortOrderWithAscending.Key;
            var isGroupSortOrderAscending = sortOrderWithAscending.Value;

            // The selector is resolved once per comparer, not once per comparison.
            Func<ISortableObject, string> sortPropertySelector = GetSortPropertySelector(sortValue.Sort);

            var result = Comparer<WidgetCollectionDataItem<T>>.Create((data1, data2) =>
            {
                var dataObject1 = data1.DataItem;
                var dataObject2 = data2.DataItem;

                // Rows without an item are logged and treated as equal to the other row rather
                // than throwing.
                if (dataObject1 == null || dataObject2 == null)
                {
                    _logger.Warn($"Error data compared! Both Data1:({data1},{dataObject1}), Data2:({data2},{dataObject2}) should not be null.");
                    return 0;
                }

                var groupCompare = data1.GroupName.CompareToString(data2.GroupName);

                if (groupCompare == 0)
                {
                    var propertyValueForSort1 = sortPropertySelector(dataObject1);
                    var propertyValueForSort2 = sortPropertySelector(dataObject2);

                    // Only name keys are compared case-insensitively.
                    var ignoreCase = sortValue.Sort == SortBy.ByName;
                    var retCompareValue = 0;

                    // Port keys are numeric text, so they go through CompareAsInt rather than a
                    // string comparison, under which "9" would sort after "10".
                    if (sortValue.Sort == SortBy.ByPort)
                    {
                        retCompareValue = sortValue.IsAscending ? propertyValueForSort1.CompareAsInt(propertyValueForSort2) : propertyValueForSort2.CompareAsInt(propertyValueForSort1);
                    }
                    else
                    {
                        // Descending order is obtained by swapping the operands rather than
                        // negating the result.
                        retCompareValue = sortValue.IsAscending ? propertyValueForSort1.CompareToString(propertyValueForSort2, ignoreCase) : propertyValueForSort2.CompareToString(propertyValueForSort1, ignoreCase);
                    }

                    return retCompareValue;
                }

                // The group direction uses the pair's bool, not SortByOrder.IsAscending.
                if (!isGroupSortOrderAscending)
                {
                    groupCompare *= -1;
                }

                return groupCompare;
            });

            return result;
        }

        /// <summary>
        /// SortBy values missing from the map fall back to the None selector. That selector returns
        /// an empty string for every item, so all items in a group compare equal under it.
        /// </summary>
        private Func<ISortableObject, string> GetSortPropertySelector(SortBy sortBy)
        {
            if (_sortPropertySelectorDictionary.ContainsKey(sortBy))
            {
                return _sortPropertySelectorDictionary[sortBy];
            }

            return _sortPropertySelectorDictionary[SortBy.None];
        }

        /// <summary>
        /// The key is the localized display name of the object's WorkstationObjectType, or the enum
        /// name when the type has no localization key. An item that is not an IWorkstationObject is
        /// passed to EnsureObjectNotNull as null.
        /// </summary>
        private static string SortObjectsByKind(ISortableObject sortableObject)
        {
            (sortableObject as IWorkstationObject).EnsureObjectNotNull("dataObject");

            var type = (sortableObject as IWorkstationObject).WorkstationObjectType;
            var localizationKey = type.GetLocalizationKey();

            if (string.IsNullOrEmpty(localizationKey))
            {
                return type.ToString();
            }

            return LocalizedConstantsService.LocalizedConstantResources[localizationKey];
        }

        /// <summary>
        /// Builds a key whose first letter ranks the certificate: A when the expiry has passed, B
        /// when it has not, C for a non-secure service with no expiry set, D for an unreachable
        /// one, and no letter for a secure one with no expiry. The yyyyMMddHHmmss expiry stamp and
        /// the service display name follow, so within one letter items order by expiry and then by
        /// name. For example, a past expiry gives A, then the 14 digits of that moment, then the
        /// name.
        /// </summary>
        private static string GetSortableExpirationDateValue(ConsulTopologyCertificate certificate)
        {
            // Certificates that are missing, or whose parent is not a ConsulTopologyService, all
            // get an empty key.
            if (certificate == null ||
                !(certificate.ParentDataObject is ConsulTopologyService certificateService))
            {
                return string.Empty;
            }

            var expiryDateTicks = certificate.ExpiryDate.Ticks;

            var result = string.Empty;

            // Zero ticks means ExpiryDate is DateTime.MinValue, which is treated as no known
            // expiry; the discovery state of the owning service then picks the letter.
            if (expiryDateTicks == 0)
            {
                switch (certificateService.DiscoveryState)
                {
                    case CertificateDiscoveryState.NonSecure:
                        {
                            result = "C";
                            break;
                        }
                    case CertificateDiscoveryState.NotReachable:
                        {
                            result = "D";
                            break;
                        }
                    case CertificateDiscoveryState.Secure:
                        {
                            break;
                        }
                }
            }
            else if (DateTime.Now.Ticks <= expiryDateTicks)
            {
                // The expiry is still in the future, measured against the local current time.
                result = "B";
            }
            else
            {
                result = "A";
            }

            // The stamp is appended even in the no-expiry cases, where it is the minimum date.
            return $"{result}{certificate.ExpiryDate.ToString("yyyyMMddHHmmss")}{certificateService.DisplayName}";
        }

        #endregion

        #region Public func

        /// <summary>
        /// Comparers are cached by sort key; a cached comparer built for a different item type is
        /// rebuilt for the requested type and replaces the cached one.
        /// </summary>
        public IComparer GetBrowsingObjectsSortComparer<T>(KeyValuePair<SortByOrder, bool> sortValue) where T : ISortableObject
        {
            // Lookups rely on KeyValuePair's default struct equality, which compares the
            // SortByOrder and the bool through their Equals.
            if (_browsingObjectsComparerDictionary.TryGetValue(sortValue, out var cachedComparer) &&
                cachedComparer is Comparer<WidgetCollectionDataItem<T>>)
            {
                return cachedComparer;
            }

            var comparer = GetBrowsingObjectsCustomComparer<T>(sortValue);

            // Overwrites any comparer cached for another item type under the same key.
            _browsingObjectsComparerDictionary[sortValue] = comparer;

            return comparer;
        }

        #endregion

        #region Private static methods
        /// <summary>
        /// Port key for a certificate's service: empty when there is no service, the placeholder
        /// constant for NotReachable services, and otherwise the port number as text.
        /// </summary>
        private static string GetPortBasedOnCertificateDiscoveryState(ConsulTopologyService service)
        {
            if (service != null)
            {
                if (service.DiscoveryState == CertificateDiscoveryState.NotReachable)
                {
                    return _certificateServiceNotReachableDiscoveryStateFakePort;
                }

                return service.TopologyServiceDTO.Port.ToString();
            }

            return string.Empty;
        }
        #endregion
    }

}
