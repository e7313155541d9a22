namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for ConnectionWindow.xaml
    /// </summary>
    public partial class ConnectionWindow : WorkStationWindowBase
    {
        #region Constructors

        public ConnectionWindow()
        {
            // Loads the XAML and connects its named elements; no other setup happens here.
            this.InitializeComponent();
        }
        #endregion
    }
}
