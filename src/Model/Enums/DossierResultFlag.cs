/*
 * Flags for what a result holds; DefinitionAndData (3) is Definition (1) OR Data (2).
 */
using System;
namespace Workstation.Model.Enums
{
    // EnumDSSRWReportResultFlag
    [Flags]
    public enum DossierResultFlag
    {
        Definition = 1,
        Data = 2,
        DefinitionAndData = 3
    }
}
