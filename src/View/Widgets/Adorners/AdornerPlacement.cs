using System.Windows;

namespace Workstation.View.Widgets.Adorners
{
    /// <summary>
    /// Specifies how external adorners are positioned.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Adorners will by positioned on the inside of the
        /// element they are adorning, covering it.
        /// </summary>
        Inside = 0,
        /// <summary>
        /// Adorners will by positioned on the outside of the
        /// element they are adorning, next to it.
        /// </summary>
        Outside = 1
    }
}
