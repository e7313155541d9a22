namespace Workstation.View
{
    using Interfaces;

    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : WorkStationWindowBase, IAboutWindow
    {
        /// <summary>
        /// All content and behaviour come from the base class and the XAML.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
