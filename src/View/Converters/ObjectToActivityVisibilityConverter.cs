/*
 * Decides whether the activity element is shown for an object. It returns Visible only when the
 * object implements IWorkstationObject and its WorkstationObjectType is one of the listed
 * ClientObjectType values. Every other type, and any input that is null or not an
 * IWorkstationObject, gives Collapsed, so to show the element for a new object type, add its case
 * to the switch.
 */
using Workstation.Model.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Workstation.Model.Domain;

namespace Workstation.View.Converters
{
    public class ObjectToActivityVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// <see cref="IValueConverter"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-object input hides the element rather than returning UnsetValue.
            if (value == null || !(value is IWorkstationObject))
                return Visibility.Collapsed;

            var workstationObject = (IWorkstationObject)value;
            // All listed cases share one Visible result, and a type missing from the list is
            // hidden by default.
            switch (workstationObject.WorkstationObjectType)
            {
                case ClientObjectType.Chart:
                case ClientObjectType.Dossier:
                case ClientObjectType.Dataset:
                case ClientObjectType.Grid:
                case ClientObjectType.Filter:
                case ClientObjectType.Metric:
                case ClientObjectType.CustomGroup:
                case ClientObjectType.RestProject:
                case ClientObjectType.ReportServicesDocument:
                case ClientObjectType.Cube:
                case ClientObjectType.AppSchemaCube:
                case ClientObjectType.HyperCard:
                case ClientObjectType.Template:
                case ClientObjectType.DrillMap:
                case ClientObjectType.Consolidation:
                case ClientObjectType.ConsolidationElement:
                case ClientObjectType.TrainingMetric:
                case ClientObjectType.Prompt:
                case ClientObjectType.Subtotal:
                case ClientObjectType.Fact:
                    return Visibility.Visible;
                // Covers every ClientObjectType not listed above.
                default:
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// <see cref="IValueConverter"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way conversion only.
            throw new NotImplementedException();
        }
    }
}
