/*
 * Treats every dossier editor status as editable except OpenNonEditable and Error.
 */
using Workstation_Integration;

namespace Workstation.ViewModel.Extensions
{
    public static class DossierEditorStatusExtensions
    {
        public static bool CanEditDossier(this DossierEditorStatus status)
        {
            return status != DossierEditorStatus.OpenNonEditable && status != DossierEditorStatus.Error;
        }
    }
}
