using System;

namespace Workstation.Model.Enums
{
    ///<summary>
    ///Known Folders for Windows
    ///https://msdn.microsoft.com/library/windows/desktop/dd378457.aspx
    ///</summary>
    internal enum KnownFolderType
    {
        /// <summary>
        /// Each member needs this attribute; GetGuid indexes the first attribute and throws if it
        /// is missing.
        /// </summary>
        [KnownFolderGuidAttribute("{56784854-C6CB-462b-8169-88E350ACB882}")]
        // Identical to CSIDL_CONTACTS.
        Contacts,
        [KnownFolderGuidAttribute("{B4BFCC3A-DB2C-424C-B029-7FE99A87C641}")]
        // Identical to CSIDL_DESKTOP.
        Desktop,
        [KnownFolderGuidAttribute("{FDD39AD0-238F-46AF-ADB4-6C85480369C7}")]
        // Identical to CSIDL_MYDOCUMENTS.
        Documents,
        [KnownFolderGuidAttribute("{374DE290-123F-4565-9164-39C4925E467B}")]
        Downloads,
        [KnownFolderGuidAttribute("{1777F761-68AD-4D8A-87BD-30B759FA33DD}")]
        // Identical to CSIDL_FAVORITES.
        Favorites,
        [KnownFolderGuidAttribute("{BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968}")]
        Links,
        [KnownFolderGuidAttribute("{5E6C858F-0E22-4760-9AFE-EA3317B67173}")]
        Profile
    }

    ///<summary>
    /// Known Folder Guids for set Environment folder
    ///</summary>
    [AttributeUsageAttribute(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    class KnownFolderGuidAttribute:Attribute
    {
        /// <summary>
        /// The Guid constructor throws on a malformed string, which surfaces when the attribute is
        /// first read.
        /// </summary>
        internal KnownFolderGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        internal Guid Guid { get; }
    }

    internal static class KnownFolderTypeExtensions
    {
        ///<summary>
        /// Get Guid of the folder. 
        ///</summary>
        internal static Guid GetGuid(this KnownFolderType value)
		{
			// Looks up the field by the enum name, so a value without a declared member has no
			// field and throws.
			return ((KnownFolderGuidAttribute)((typeof(KnownFolderType)).GetField(value.ToString())).GetCustomAttributes(typeof(KnownFolderGuidAttribute), false)[0]).Guid;
		}
	}
}
