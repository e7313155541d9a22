/*
 * Code-behind for a browsing control that builds its XAML content and adds one bindable ViewStyle
 * value, which a parent can set, style or bind; the code-behind itself never reads it.
 */
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Enums;


namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for ObjectsBrowsingUserControl.xaml
    /// </summary>
    public partial class ObjectsBrowsingUserControl : UserControl
    {
        /// <summary>
        /// Defaults to ViewStyle.AsIcons on any instance where nothing sets, styles or binds the
        /// property.
        /// </summary>
        public static readonly DependencyProperty ViewStyleProperty =
            DependencyProperty.Register(
                "ViewStyle",
                typeof(ViewStyle),
                typeof(ObjectsBrowsingUserControl),
                new PropertyMetadata(ViewStyle.AsIcons)
                );

        public ViewStyle ViewStyle
        {
            get
            {
                return (ViewStyle)GetValue(ViewStyleProperty);
            }
            set
            {
                SetValue(ViewStyleProperty, value);
            }
        }

        public ObjectsBrowsingUserControl()
        {
            this.InitializeComponent();
        }
    }
}
