namespace Workstation.View.Interfaces
{
    /// <summary>
    /// Key under which the view factories build the environment properties window of each edition.
    /// </summary>
    public interface IEnvironmentPropertiesWindow
    {
    }
}
