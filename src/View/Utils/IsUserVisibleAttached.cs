using System.Windows;

namespace Workstation.View.Utils
{
    public class IsUserVisibleAttached
    {
        /// <summary>
        /// A value indicating whether this item's visual element is visible to the user.
        /// </summary>
        /// <remarks>
        /// Usage: 
        /// <![CDATA[
        /// IsUserVisibleAttached.SetIsUserVisible(control,  someBoolProperty);
        /// ]]>        
        /// </remarks>
        public static DependencyProperty IsUserVisibleProperty =
            DependencyProperty.RegisterAttached(
                "IsUserVisible",
                typeof(bool),
                typeof(IsUserVisibleAttached),
                new UIPropertyMetadata(false));

        public static bool GetIsUserVisible(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsUserVisibleProperty);
        }

        /// <summary>
        /// While IsPersistent is true, a false value is ignored, so the element stays marked
        /// visible.
        /// </summary>
        public static void SetIsUserVisible(DependencyObject dependencyObject, bool value)
        {
            //Check if the element needs to be kept loaded.
            if (!value && GetIsPersistent(dependencyObject))
            {
                return; 
            }
            dependencyObject.SetValue(IsUserVisibleProperty, value);
        }

        /// <summary>
        /// A value indicating whether this item's visual element should be unloaded when not visible to the user
        /// </summary>
        /// <remarks>
        /// Usage: 
        /// <![CDATA[
        /// IsUserVisibleAttached.SetIsPersistent(control,  someBoolProperty);
        /// ]]>        
        /// </remarks>
        public static DependencyProperty IsPersistentProperty =
            DependencyProperty.RegisterAttached(
                "IsPersistent",
                typeof(bool),
                typeof(IsUserVisibleAttached),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so SetIsUserVisible cannot hide an element until IsPersistent is set
        /// to false on it.
        /// </summary>
        public static bool GetIsPersistent(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsPersistentProperty);
        }

        public static void SetIsPersistent(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsPersistentProperty, value);
        }
    }
}
