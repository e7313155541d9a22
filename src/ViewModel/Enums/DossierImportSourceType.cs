/*
 * Sources a dossier import can come from; WorkstationObject is the default.
 */
namespace Workstation.ViewModel.Enums
{
    public enum DossierImportSourceType
    {
        WorkstationObject,

        NewDataset,

        ExistingDataset,

        ExistingDataSource
    }
}
