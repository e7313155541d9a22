/*
 * Feature flag states; StatusDefault (0) differs from both StatusOn and StatusOff.
 */
namespace Workstation.Model.Enums
{
    public enum FeatureFlagStatus
    {
        StatusDefault = 0,
        StatusOn = 1,
        StatusOff = 2
    }
}
