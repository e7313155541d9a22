/*
 * Tree item state: settable expanded and selected flags.
 */
namespace Workstation.ViewModel.Interfaces
{
    public interface IHierarchyItem
    {
        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }
    }
}
