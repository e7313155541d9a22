using System;

namespace Workstation.Model.Enums
{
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
