namespace Workstation.View
{
    #region Using Directives

    using System;
    using System.Reflection;
    using System.Windows;
    using Interfaces;

    #endregion

    /// <summary>
    /// Exposes the WPF splash screen through ISplashScreen so callers can depend on the interface
    /// rather than the concrete type.
    /// </summary>
    public class SplashScreenWrapper : SplashScreen, ISplashScreen
    {
        #region Constructors

        /// <summary>
        /// Create a SplashScreen object with a bitmap resource that is resolved
        /// relative to the assembly that contains the callsite.
        /// </summary>
        /// <param name="resourceName">The resource name</param>
        public SplashScreenWrapper(String resourceName)
            : base(resourceName)
        {
        }

        /// <summary>
        /// Create a SplashScreen object with a bitmap resource that is resolved
        /// relative to the given assembly.
        /// </summary>
        /// <param name="resourceAssembly">The assembly holding the resource</param>
        /// <param name="resourceName">The resource name</param>
        public SplashScreenWrapper(Assembly resourceAssembly, String resourceName)
            : base(resourceAssembly, resourceName)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Close this splash screen.
        /// </summary>
        /// <param name="fadeoutDuration">The amount of time to spend fading out</param>
        void ISplashScreen.Close(TimeSpan fadeoutDuration)
        {
            // Explicit implementations forward to the inherited SplashScreen members with the same
            // signatures.
            Close(fadeoutDuration);
        }

        void ISplashScreen.Show(bool autoClose)
        {
            Show(autoClose);
        }

        void ISplashScreen.Show(bool autoClose, bool topMost)
        {
            Show(autoClose, topMost);
        }

        #endregion

    }
}
