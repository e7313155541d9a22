namespace Workstation.Model.Enums
{
    /// <summary>
    /// The GUIDs are Windows Known Folder IDs used to resolve these folders.
    /// </summary>
    public enum KnownFolderType
    {
        [KnownFolderGuid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641")]
        Desktop = 0,
        [KnownFolderGuid("FDD39AD0-238F-46AF-ADB4-6C85480369C7")]
        Documents = 1,
        [KnownFolderGuid("374DE290-123F-4565-9164-39C4925E467B")]
        Downloads = 2,
    }
}
