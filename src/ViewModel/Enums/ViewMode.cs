/*
 * Browsing modes; SmartMode is zero and so the default.
 */
namespace Workstation.ViewModel.Enums
{
    public enum ViewMode
    {
        SmartMode,

        FolderMode
    }
}
