/*
 * Code-behind for the dataset schedule window, which only loads its markup.
 */
namespace Workstation.View.DatasetWindows
{
    public partial class DatasetScheduleWindow
    {
        public DatasetScheduleWindow()
        {
            InitializeComponent();
        }
    }
}
