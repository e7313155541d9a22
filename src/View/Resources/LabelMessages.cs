using Workstation.ViewModel;

namespace Workstation.View.Resources
{
    /// <summary>
    /// Button labels bound through x:Static in the properties windows. They are read from the
    /// localized string resources of the display language when a window is built.
    /// </summary>
    public static class LabelMessages
    {
        public static string Apply => ViewModelLocator.LocalizedConstants.LocalizedConstantResources[nameof(Apply)];

        public static string Refresh => ViewModelLocator.LocalizedConstants.LocalizedConstantResources[nameof(Refresh)];
    }
}
