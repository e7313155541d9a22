using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class EnvironmentSelectorUserControl : UserControl
    {   
        /// <summary>
        /// View only. The selection logic lives in its XAML and data context.
        /// </summary>
        public EnvironmentSelectorUserControl()
        {
            this.InitializeComponent();
        }     
    }
}
