/*
 * Stages of project creation from Start to Finish, plus Error; Reserved is zero.
 */
namespace Workstation.ViewModel.Enums
{
    public enum ProjectCreationStatus
    {
        Reserved,

        Start,

        EstablishFolder,

        GenerateObject,

        CheckStatus,

        Configure,

        Finish,

        Error
    }
}
