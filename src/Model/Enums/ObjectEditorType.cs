/*
 * Editor kinds; Dataset and Report share the value 3, so the two compare equal.
 */
namespace Workstation.Model.Enums
{
    public enum ObjectEditorType
    {
        Invalid = 0,
        Dossier = 2,
        Dataset = 3,
        Report = 3
    }
}
