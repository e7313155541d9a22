/*
 * Object filter: everything, attributes only, or metrics only; All is the default.
 */
namespace Workstation.ViewModel.Enums
{
    public enum ObjectFilterOptions
    {
        All,
        Attributes,
        Metrics,
    }
}
