/*
 * Bit flags for file-dialog behaviour; OR-ing Default (0) into a member leaves its bit unchanged.
 */
using System;
namespace Workstation.Model.Enums
{
    [Flags]
    public enum OperationAuthorization
    {
        Default = 0,
        LocalEnvironmentCollapsed = Default | 0x0001, // Create project, range, folder, local file
        OpenOperationDisabled = 0x0002,
        CopyToOperationDisabled = Default | 0x0004, 
        MoveToOperationDisabled = Default | 0x0008,
        ContextMenuDisabled = Default | 0x0010,
        DoubleClickToChooseEnabled = 0x0020,
        /// <summary>
        /// SaveFileDialogAuthorization is 1 | 2 | 4 | 8 = 15; InsertFileDialogAuthorization adds 16
        /// and 32, giving 63.
        /// </summary>
        SaveFileDialogAuthorization = LocalEnvironmentCollapsed | OpenOperationDisabled | CopyToOperationDisabled | MoveToOperationDisabled,
        InsertFileDialogAuthorization = SaveFileDialogAuthorization | ContextMenuDisabled | DoubleClickToChooseEnabled,
    }
}
