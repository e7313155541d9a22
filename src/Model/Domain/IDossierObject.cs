namespace Workstation.Model.Domain
{
    /// <summary>
    /// Objects that open in the dossier editor, server dossiers and local dossier files; the
    /// DataEditorHelpers extensions open them.
    /// </summary>
    public interface IDossierObject : IWorkstationObject
    {
    }
}
