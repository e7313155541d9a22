/*
 * Code-behind for a certificates control that only loads its markup, with no properties or logic
 * of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class CertificatesUserControl : UserControl
    {
		public CertificatesUserControl()
		{
			InitializeComponent();
		}
	}
}
