namespace Workstation.View.Interfaces
{
    /// <summary>
    /// Key under which the view factories build the About window of each edition.
    /// </summary>
    public interface IAboutWindow
    {
    }
}
