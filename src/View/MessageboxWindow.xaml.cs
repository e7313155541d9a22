/*
 * Message box window whose close command simply closes the window.
 */
namespace Workstation.View
{
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for MessageboxWindow.xaml
    /// </summary>
    public partial class MessageboxWindow : WorkStationWindowBase
    {
        public MessageboxWindow()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Handles the close routed command by closing the window.
        /// </summary>
        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
