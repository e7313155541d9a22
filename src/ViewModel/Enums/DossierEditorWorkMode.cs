/*
 * Work modes of the dossier editor; LiveDossier is the zero default.
 */
namespace Workstation.ViewModel.Enums
{
    public enum DossierEditorWorkMode
    {
        LiveDossier,

        SolidStateDossier,

        LocalFile,

        UnsavedNewDossier,

        EmptyLiveDossier
    }
}
