/*
 * Distinguishes save dialogs from insert dialogs; SaveDialog is the default value.
 */
namespace Workstation.ViewModel.Enums
{
    public enum DialogType
    {
        SaveDialog,

        InsertDialog
    }
}
