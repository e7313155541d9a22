namespace Workstation.View.Interfaces
{
    /// <summary>
    /// Key under which the view factories build the main browsing window of each edition.
    /// </summary>
    public interface IMainWindow
    {
    }
}
