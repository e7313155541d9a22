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

        /// <summary>
        /// A connection file dropped on the window is loaded like a browsed one; only the first
        /// dropped file is used.
        /// </summary>
        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (files != null && files.Length > 0)
            {
                ((Workstation.ViewModel.ConnectionViewModel)this.DataContext).LoadValuesFromFileLocation.Execute(files[0]);
            }
        }
    }
}
