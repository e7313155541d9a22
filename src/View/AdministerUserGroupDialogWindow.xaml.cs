/*
 * Code-behind for a WorkStationWindowBase window that exposes a horizontal-offset dependency
 * property defaulting to 0, plus a handler that makes that property report a change without
 * altering its final value.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Workstation.View.Widgets;

namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for AdministerUserGroupDialogWindow.xaml
    /// </summary>
    public partial class AdministerUserGroupDialogWindow : WorkStationWindowBase
    {
        #region Fields

        /// <summary>
        /// Registered under the name HorizontalOffset although its CLR wrapper is
        /// AUGDWHorizontalOffset.
        /// </summary>
        public static readonly DependencyProperty AUGDWHorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(AdministerUserGroupDialogWindow), new PropertyMetadata(0d));

        #endregion Fields

        #region Constructors

        public AdministerUserGroupDialogWindow()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Properties

        public double AUGDWHorizontalOffset
        {
            get { return (double)GetValue(AUGDWHorizontalOffsetProperty); }
            set { this.SetValue(AUGDWHorizontalOffsetProperty, value); }
        }

        #endregion Properties

        #region Methods

        private void UpdatePopupLocationOnWindowMove(object sender, EventArgs e)
        {
            // WPF raises no change for an equal value, so the offset is moved by 0.01 and
            // restored, giving two changes that make bound consumers recompute; 12 goes to 12.01
            // and back to 12.
            double backup = this.AUGDWHorizontalOffset;
            this.AUGDWHorizontalOffset = (backup + 0.01d);
            this.AUGDWHorizontalOffset = backup;
        }

        #endregion Methods
    }
}
