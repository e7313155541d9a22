/*
 * Single-bit flags 1, 2, 4 and 8, so a combination such as Shortcut | Bookmark = 3 is distinct;
 * Reserved (0) means no bit is set.
 */
using System;
namespace Workstation.Model.Enums
{
    /// <summary>
    /// Defines all persistent library cache types
    /// </summary>
    [Flags]
    public enum LibraryCacheType
    {
        DssLibraryCacheTypeReserved = 0x0000,
        DssLibraryCacheTypeShortcut = 0x0001,
        DssLibraryCacheTypeBookmark = 0x0002,
        DssLibraryCacheTypeShortcutSubscription = 0x0004,
        DssLibraryCacheTypeBookmarkSubscription = 0x0008,
    }
}
