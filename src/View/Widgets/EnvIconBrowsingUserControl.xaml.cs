using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class EnvIconBrowsingUserControl : UserControl 
    {
        /// <summary>
        /// View only. Its behavior comes from the XAML and its bindings.
        /// </summary>
        public EnvIconBrowsingUserControl()
        {
            this.InitializeComponent();
        }
    }
}
