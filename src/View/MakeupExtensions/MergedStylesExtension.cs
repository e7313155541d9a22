/*
 * XAML markup extension that builds a new Style based on BasedOn and then appends the setters and
 * triggers of MergeStyle. MergeStyle's own BasedOn chain is appended too, starting with the root.
 */
using System;
using System.Windows;
using System.Windows.Markup;
// ReSharper disable UnusedMember.Global

namespace Workstation.View.MakeupExtensions
{
    // ReSharper disable once RedundantAttributeUsageProperty
    [MarkupExtensionReturnType(typeof(Style))]
    public class MergedStylesExtension : MarkupExtension
    {
        public Style BasedOn { get; set; }
        public Style MergeStyle { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // With nothing to merge, BasedOn is returned as is and no new Style is created.
            if (MergeStyle == null)
            {
                return BasedOn;
            }

            // The new style takes BasedOn's TargetType, so the merged setters are applied against
            // that type.
            var nStyle = new Style(BasedOn.TargetType, BasedOn);
            MergeWithStyle(nStyle, MergeStyle);
            return nStyle;
        }

        private static void MergeWithStyle(Style style, Style mergeStyle)
        {
            if (mergeStyle.BasedOn != null)
            {
                // Recurses into the ancestors first. Their setters are therefore added before
                // those of the derived style; for example, with A as the base of B, A's setters
                // come first and B's follow.
                MergeWithStyle(style, mergeStyle.BasedOn);
            }

            foreach (var setter in mergeStyle.Setters)
            {
                style.Setters.Add(setter);
            }

            foreach (var trigger in mergeStyle.Triggers)
            {
                style.Triggers.Add(trigger);
            }
        }
    }
}
