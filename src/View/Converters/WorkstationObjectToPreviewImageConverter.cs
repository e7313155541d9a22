/*
 * Picks a preview image for a workstation object by building a resource key and looking it up in
 * ImagesDictionary. The key defaults to the object's WorkstationObjectType text.
 * SpecialResourceNameDictionary overrides it for specific runtime types, and a string parameter
 * can then wrap it as a format. Keys that are not found are logged as a warning and yield
 * UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Common.Logging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Converters
{
    public class WorkstationObjectToPreviewImageConverter : IValueConverter
    {
        private static ILog _logger = null;

        public ResourceDictionary ImagesDictionary { get; set; }

        public WorkstationObjectToPreviewImageConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed type gets the default key.
        /// RestEnvironment appends its Status to the type name, giving one image per status; the
        /// two placeholders map to fixed resource names.
        /// </summary>
        private static readonly Dictionary<Type, Func<IWorkstationObject, string>> SpecialResourceNameDictionary = new Dictionary<Type, Func<IWorkstationObject, string>>()
        {
            {
                typeof(RestEnvironment),
                (workstationObj) =>
                {
                    // Status is appended as text directly after the type name, with no separator.
                    return string.Format("{0}{1}",
                        workstationObj.WorkstationObjectType,
                        (workstationObj as RestEnvironment).Status);
                }
            },
            {
                typeof(CloudEnvironment),
                (workstationObj) =>
                {
                    return workstationObj.WorkstationObjectType.ToString();
                }
            },
            {
                typeof(NewRestEnvironmentPlaceHolder),
                (workstationObj) =>
                {
                    return "ConnectNewRestEnvironment";
                }
            },
            {
                typeof(NewCloudEnvironmentPlaceHolder),
                (workstationObj) =>
                {
                    return "CreateNewCloudEnvironment";
                }
            }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-workstation values return UnsetValue before the dictionary check, so they never
            // reach the exception below.
            if (value == null || !(value is IWorkstationObject))
            {
                return DependencyProperty.UnsetValue;
            }

            if (ImagesDictionary == null)
            {
                throw new ArgumentNullException("ImagesDictionary",
                    "The Images Dictionary on the image converter cannot be null");
            }

            IWorkstationObject workstationObj = value as IWorkstationObject;
            string resourceName = workstationObj.WorkstationObjectType.ToString();

            Type type = workstationObj.GetType();
            if (SpecialResourceNameDictionary.ContainsKey(type))
            {
                resourceName = SpecialResourceNameDictionary[type](workstationObj);
            }

            if (!string.IsNullOrEmpty(parameter as string))
            {
                // For example, parameter "{0}Preview" turns key "Folder" into "FolderPreview"; an
                // empty parameter is ignored.
                resourceName = string.Format(parameter as string, resourceName);
            }

            if (ImagesDictionary.Contains(resourceName))
            {
                return ImagesDictionary[resourceName];
            }

            // The binding then falls back to its FallbackValue or the target's default.
            _logger.WarnFormat("Failed to display precise Image by name({0}). Please double check the resource dictionary.", resourceName);
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
