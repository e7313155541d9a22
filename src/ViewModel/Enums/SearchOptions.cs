/*
 * Bit flags combined with |; Default is 0, and CaseSensitive | WholeWord is 5.
 */
using System;

namespace Workstation.ViewModel.Enums
{
    [Flags]
    public enum SearchOptions
    {
        Default = 0x00000000,

        CaseSensitive = 0x00000001,

        FuzzySearch = 0x00000002,

        WholeWord = 0x00000004,

        RegexSearch = 0x00000008
    }
}
