/*
 * Code-behind for the dataset refresh window, which only loads its markup.
 */
namespace Workstation.View.DatasetWindows
{
    public partial class DatasetRefreshWindow
    {
        public DatasetRefreshWindow()
        {
            InitializeComponent();
        }
    }
}
