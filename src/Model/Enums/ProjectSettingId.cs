/*
 * Sparse numeric IDs of project settings rather than a sequence, so numbers between the listed
 * ones name nothing; InvalidProjectSettingId (-1) stands apart.
 */
namespace Workstation.Model.Enums
{
    public enum ProjectSettingId
    {
        InvalidProjectSettingId = -1,
        DssServerProjectMaxReportCacheMemConsumption = 10,
        DssServerProjectDisableReportCaching      = 41, // Deprecated
        DssServerProjectRWDMaxMemoryConsumption = 76,
        DssServerProjectEnableRWDCaching        = 77, // Deprecated 
        DssServerProjectMaxPageCacheCount = 154,
        DssServerProjectMaxPageCacheSize = 155,
        DssServerProjectPageCacheFormat = 156,
        DssServerProjectLibraryCacheType = 158
    }
}
