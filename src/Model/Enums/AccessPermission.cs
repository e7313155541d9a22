/*
 * Permission bits, one per power of two from 1 to 128; FullPermission adds all eight together,
 * giving 255.
 */
using System;
namespace Workstation.Model.Enums
{
    [Flags]
    /// DSSDataModelConstants.h - EnumDSSXMLAccessPermissionDefine
    public enum AccessPermission
    {
        Default = 0,
        Browse = 1,
        /// <summary>
        /// UseExecute (2) is a bit of its own, separate from Use (64) and Execute (128), so testing
        /// one does not test the others.
        /// </summary>
        UseExecute = 2,
        Read = 4,
        Write = 8,
        Delete = 16,
        Control = 32,
        Use = 64,
        Execute = 128,
        FullPermission = Browse + UseExecute + Read + Write + Delete + Control + Use + Execute
    }
}
