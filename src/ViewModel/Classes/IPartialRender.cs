/*
 * Marks an object whose rendering state is tracked by a settable IsRendered flag.
 */
namespace Workstation.ViewModel.Classes
{
    public interface IPartialRender
    {
        bool IsRendered { get; set; }
    }
}
