/*
 * Properties window that loads its markup, runs SetWindowHeight, and exposes a HorizontalOffset
 * dependency property. Its window-move handler pulses that property so bound popups reposition.
 */
using System;
using System.Windows;
using Workstation.View.Extensions;
using System.Windows.Controls;
using Workstation.View.Interfaces;
using Workstation.ViewModel.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using Workstation.ViewModel.Enums;

namespace Workstation.View.PropertiesWindows
{
    public partial class ProjectPropertiesWindow : IProjectPropertiesWindow
    {
        public ProjectPropertiesWindow()
        {
            InitializeComponent();
            SetWindowHeight();
        }

        /// <summary>
        /// Defaults to 0.0, and a change notifies anything bound to it.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ProjectPropertiesWindow), new PropertyMetadata(0.0));

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        private void UpdatePopupLocationOnWindowMove(object sender, EventArgs e)
        {
            // Setting an unchanged value raises no change notification, so the offset is nudged by
            // 0.01 and restored. The two real changes make bindings re-read the offset and
            // recompute the popup position.
            var tmpOffset = HorizontalOffset;
            HorizontalOffset = tmpOffset + 0.01;
            HorizontalOffset = tmpOffset;
        }
    }
}
