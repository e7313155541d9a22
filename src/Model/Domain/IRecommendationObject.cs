namespace Workstation.Model.Domain
{
    /// <summary>
    /// Marks objects the server can list related content (recommendations) for.
    /// </summary>
    public interface IRecommendationObject
    {
    }
}
