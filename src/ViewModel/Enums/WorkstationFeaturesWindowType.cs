/*
 * Feature window kinds numbered from 1, so the default value 0 names none of them.
 */
namespace Workstation.ViewModel.Enums
{
    public enum WorkstationFeaturesWindowType
    {
        MergeDataset = 1,
        EditDBRoleACL = 2,
        SaveAsWindow = 3
    }
}
