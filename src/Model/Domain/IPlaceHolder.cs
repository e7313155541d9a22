namespace Workstation.Model.Domain
{
    /// <summary>
    /// Marks list entries that only stand in for an object, such as "add environment", so they
    /// cannot be selected like one.
    /// </summary>
    public interface IPlaceHolder
    {
    }
}
