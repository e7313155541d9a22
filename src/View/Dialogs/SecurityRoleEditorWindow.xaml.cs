/*
 * Editor window that exposes a HorizontalOffset dependency property, which starts at 0.0. On
 * window movement the property is briefly changed and restored so that its bindings are refreshed.
 */
using System.Windows;
using System.Windows.Controls;


namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for SecurityRoleEditorWindow.xaml
    /// </summary>
    public partial class SecurityRoleEditorWindow : WorkStationWindowBase
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            "HorizontalOffset",
            typeof(double),
            typeof(SecurityRoleEditorWindow),
            new PropertyMetadata(0.0));

        public SecurityRoleEditorWindow()
        {
            InitializeComponent();
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        private void UpdatePopupLocationOnWindowMove(object sender, System.EventArgs e)
        {
            // Setting the same value would raise no change notification, so the code shifts the
            // offset by 0.01 and then restores it. For example, 0 becomes 0.01 and then 0 again,
            // which triggers two updates and leaves the net value unchanged.
            var hOffset = this.HorizontalOffset;
            this.HorizontalOffset = hOffset + 0.01;
            this.HorizontalOffset = hOffset;
        }
    }
}
