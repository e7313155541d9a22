/*
 * A dialog window that exposes a HorizontalOffset dependency property, which defaults to 0.0. When
 * the window moves, the property is nudged so that anything bound to it is re-evaluated while its
 * final value stays the same.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateApplicationDialogWindow.xaml
    /// </summary>
    public partial class CreateApplicationDialogWindow : WorkStationWindowBase
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            "HorizontalOffset",
            typeof(double),
            typeof(CreateApplicationDialogWindow),
            new PropertyMetadata(0.0));

        public CreateApplicationDialogWindow()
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
            // A write of an equal value raises no dependency-property change, so the offset is
            // moved away and back instead. For example, 12 becomes 12.01 and then 12, which gives
            // two change notifications and leaves 12 in place.
            var hOffset = this.HorizontalOffset;
            this.HorizontalOffset = hOffset + 0.01;
            this.HorizontalOffset = hOffset;
        }
    }
}
