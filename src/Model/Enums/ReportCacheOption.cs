/*
 * Report cache switches as bit flags from 1 to 16; DisableAll (1) is a bit of its own.
 */
using System;
namespace Workstation.Model.Enums
{
    [Flags]
    public enum ReportCacheOption
    {
        DssReportCacheDisableNone = 0x00000000,
        DssReportCacheDisableAll = 0x00000001,
        DssReportCacheDisablePromptReport = 0x00000002,
        DssReportCacheDisableNonPromptReport = 0x00000004,
        DssReportCacheDisableXMLCache = 0x00000008,
        DssReportCacheDisableExportCache = 0x00000010,

        /// <summary>
        /// AllOptions is 2 | 4 | 8 | 16 = 30; DssReportCacheDisable adds DisableAll (1) for 31.
        /// </summary>
        DssReportCacheDisableAllOptions = DssReportCacheDisablePromptReport | DssReportCacheDisableNonPromptReport |
                                  DssReportCacheDisableXMLCache | DssReportCacheDisableExportCache,
        DssReportCacheDisable = DssReportCacheDisableAll | DssReportCacheDisableAllOptions
    } 
}
