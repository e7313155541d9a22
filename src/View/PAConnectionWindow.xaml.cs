/*
 * Code-behind for a WorkStationWindowBase window whose constructor just loads its XAML.
 */
namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for PAConnectionWindow.xaml
    /// </summary>
    public partial class PAConnectionWindow : WorkStationWindowBase
    {
        #region Constructors

        public PAConnectionWindow()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
