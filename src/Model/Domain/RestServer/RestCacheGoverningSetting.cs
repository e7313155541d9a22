/*
 * Plain holder for cache governing settings; the memory limits are kept as strings, with no
 * parsing here.
 */
namespace Workstation.Model.Domain.RestServer
{
    public class RestCacheGoverningSetting
    {
        public bool IsCacheEnabled { get; set; }
        public string DocumentCacheMaxMemory { get; set; }
        public string ReportCacheMaxMemory { get; set; }
        public bool IsLibraryCacheSettingAvailable { get; set; }
        public bool IsBookmarkCacheEnabled { get; set; }
        public bool IsSubscriptionCacheEnabled { get; set; }
    }
}
