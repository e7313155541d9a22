/*
 * Actions on workstation objects, from None at 0 through implicit values to Update at 18, so
 * appending keeps earlier numbers.
 */
namespace Workstation.ViewModel.Enums
{
    public enum WorkStationObjectAction
    {
        None,

        Delete,

        Copy,

        Paste,

        CopyTo,

        MoveTo,

        Rename,

        SelectAll,

        UnselectAll,

        NewFolder,

        Open,

        Certify,

        Decertify,

        NewFolderFromSelected,

        UpdateLocalFile,

        OpenInPauseMode,

        RemoveFromLibrary,

        New,

        Update
    }
}
