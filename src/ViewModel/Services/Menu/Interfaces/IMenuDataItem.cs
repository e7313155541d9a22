namespace Workstation.ViewModel.Services.Menu.Interfaces
{
    /// <summary>
    /// Interface of MenuDataItem, the bindable menu entry.
    /// </summary>
    public interface IMenuDataItem
    {
    }
}
