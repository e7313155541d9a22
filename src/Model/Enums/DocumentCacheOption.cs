/*
 * Document cache switches as bit flags; bits 2 and 3 are unused, so the values jump from 2 to 16.
 */
using System;
namespace Workstation.Model.Enums
{
    // REST Server, API Server
    [Flags]
    public enum DocumentCacheOption
    {
        DssRWDCacheEnableNone = 0,
        DssRWDCacheEnablePrompt = (1 << 0),
        DssRWDCacheEnableNonPrompt = (1 << 1),
        DssRWDCacheEnableXml = (1 << 4),
        DssRWDCacheEnablePdf = (1 << 5),
        DssRWDCacheEnableExcel = (1 << 6),
        DssRWDCacheEnableCsv = (1 << 7),
        DssRWDCacheEnableHtml = (1 << 8),
        /// <summary>
        /// All ORs the seven prompt and format bits, 1 + 2 + 16 + 32 + 64 + 128 + 256 = 499;
        /// GroupBy (512) is declared after it and left out.
        /// </summary>
        DssRWDCacheEnableAll = (DssRWDCacheEnablePrompt | DssRWDCacheEnableNonPrompt | DssRWDCacheEnableXml | DssRWDCacheEnablePdf
                                | DssRWDCacheEnableExcel | DssRWDCacheEnableCsv | DssRWDCacheEnableHtml),
        DssRWDCacheEnableGroupBy = (1 << 9)
    }
}
