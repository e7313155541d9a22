/*
 * Handlers for info-icon images that open the image's tooltip on a mouse press or on keyboard
 * focus, and close it when the mouse leaves or focus moves away. Each handler returns without
 * effect unless the sender is an Image whose ToolTip property holds a ToolTip element.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Workstation.View.EventHandlers
{
    public partial class InfoIconEventHandlers
    {
        public InfoIconEventHandlers()
        {
            InitializeComponent();
        }

        private void Image_MouseDown_ShowTooltip(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image == null) return;

            // A tooltip given as plain text rather than as a ToolTip element fails this cast, so
            // nothing opens.
            var toolTip = image.ToolTip as ToolTip;
            if (toolTip == null) return;
            toolTip.IsOpen = true;
        }

        private void Image_MouseLeave_HideTooltip(object sender, MouseEventArgs e)
        {
            var image = sender as Image;
            if (image == null) return;

            var toolTip = image.ToolTip as ToolTip;
            if (toolTip == null) return;
            toolTip.IsOpen = false;
        }

        private void Image_GetFocused_ShowTooltip(object sender, KeyboardFocusChangedEventArgs e)
        {
            var image = sender as Image;
            if (image == null) return;

            var toolTip = image.ToolTip as ToolTip;
            if (toolTip == null) return;
            // Keyboard focus gives no mouse position to place the tip by, so it is anchored below
            // the image and shifted 10 units right and 10 down.
            toolTip.PlacementTarget = image;
            toolTip.Placement = PlacementMode.Bottom;
            toolTip.HorizontalOffset = 10;
            toolTip.VerticalOffset = 10;
            toolTip.IsOpen = true;
        }

        private void Image_LostFocused_HideTooltip(object sender, KeyboardFocusChangedEventArgs e)
        {
            var image = sender as Image;
            if (image == null) return;

            var toolTip = image.ToolTip as ToolTip;
            if (toolTip == null) return;
            toolTip.IsOpen = false;
        }
    }
}
