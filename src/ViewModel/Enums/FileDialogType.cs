/*
 * Purposes a file dialog is opened for, with explicit values 0 (Default) through 6.
 */
namespace Workstation.ViewModel.Enums
{
    public enum FileDialogType
    {
        Default = 0,

        InsertObject = 1,

        InsertDataset = 2,

        SaveDataset = 3,

        SaveDossier = 4,

        SaveLocalFile = 5,

        SelectDataset = 6
    }
}
