/*
 * Folder kinds, each tied by a KnownFolderGuid attribute to a GUID string; the attribute appears
 * with and without its Attribute suffix, which C# treats as the same attribute.
 */
namespace Workstation.Model.Enums
{
    public enum KnownFolderType
    {
        [KnownFolderGuid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641")]
        Desktop = 0,
        [KnownFolderGuid("FDD39AD0-238F-46AF-ADB4-6C85480369C7")]
        Documents = 1,
        [KnownFolderGuid("374DE290-123F-4565-9164-39C4925E467B")]
        Downloads = 2,
        /// <summary>
        /// From Contacts on the members take implicit values that continue after Downloads (2):
        /// Contacts 3, Favorites 4, Links 5, Profile 6.
        /// </summary>
        [KnownFolderGuidAttribute("{56784854-C6CB-462b-8169-88E350ACB882}")]
        // Identical to CSIDL_CONTACTS.
        Contacts,
        [KnownFolderGuidAttribute("{1777F761-68AD-4D8A-87BD-30B759FA33DD}")]
        // Identical to CSIDL_FAVORITES.
        Favorites,
        [KnownFolderGuidAttribute("{BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968}")]
        Links,
        [KnownFolderGuidAttribute("{5E6C858F-0E22-4760-9AFE-EA3317B67173}")]
        Profile
    }
}
