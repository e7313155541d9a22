namespace Workstation.View.Interfaces
{
    /// <summary>
    /// Key under which the view factories build the object properties window of each edition.
    /// </summary>
    public interface IObjectPropertiesWindow
    {
    }
}
