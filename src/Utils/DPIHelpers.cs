/*
 * Converts sizes between device pixels and WPF device-independent units using the visual's device
 * transform, whose M11 and M22 entries are the horizontal and vertical scale factors.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Workstation.Utils
{
    public static class DPIHelpers
    {
        public static Size TransformFromPixels(Visual visual, System.Drawing.Size pixelSize)
        {
            try
            {
                Matrix matrix = GetScaleMatrix(visual);
                // At 144 DPI M11 is 1.5, so 300 pixels become 200 units.
                double w = pixelSize.Width / matrix.M11;
                double h = pixelSize.Height / matrix.M22;
                return new System.Windows.Size(w, h);
            }
            catch (System.DivideByZeroException)
            {
                return new System.Windows.Size(pixelSize.Width, pixelSize.Height);
            }
        }

        public static System.Drawing.Size TransformToPixels(Visual visual, Size dpiSize)
        {
            Matrix matrix = GetScaleMatrix(visual);
            // Rounding up keeps the pixel size from falling short: 200.2 units at scale 1.5 give
            // 300.3, reported as 301.
            var w = (int)Math.Ceiling(dpiSize.Width * matrix.M11);
            var h = (int)Math.Ceiling(dpiSize.Height * matrix.M22);
            return new System.Drawing.Size(w, h);
        }

        private static Matrix GetScaleMatrix(Visual visual)
        {
            Matrix matrix;
            PresentationSource source = PresentationSource.FromVisual(visual);

            // A visual that is not yet shown has no presentation source, so a temporary window
            // source is created just to read the system's transform and is disposed right after.
            if (source != null)
            {
                matrix = source.CompositionTarget.TransformToDevice;
            }
            else
            {
                using (var src = new HwndSource(new HwndSourceParameters()))
                {
                    matrix = src.CompositionTarget.TransformToDevice;
                }
            }

            return matrix;
        }
    }
}
