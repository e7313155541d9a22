/*
 * Folder type codes; only MyPersonalObjectsFolder (19) is named beyond zero, with a Description
 * giving spaced text.
 */
using System.ComponentModel;
namespace Workstation.Model.Enums
{
    /// DataDesign/MDObject.h - MdObjFolderType
	public enum FolderType
	{
        NotApplicable = 0,
        [Description("My Personal Objects Folder")]
        MyPersonalObjectsFolder = 19
	}
}
