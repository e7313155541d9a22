/*
 * Picks an icon resource for a workstation environment from a static table keyed by the
 * environment's concrete type. Each entry builds a resource name from the environment's object
 * type and state. An optional parameter wraps that name as a format string, and the result is
 * looked up in ImagesDictionary. Non-environment inputs and names with no matching resource give
 * UnsetValue; a missing name is also logged as a warning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Common.Logging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Internally maps an object to its default resource.<para/>
    /// Mainly used to indicate the <see cref="IWorkstationEnvironment"/> status with an Icon.
    /// </summary>
    public class EnvironmentToPreviewIconConverter : IValueConverter
    {
        static ILog _logger = null;

        /// <summary>
        /// Keys are matched against value.GetType() exactly, so a subclass of a listed type finds
        /// no entry. REST servers use Status, cloud servers use EnvironmentState, and local
        /// environments always use the "Available" suffix.
        /// </summary>
        private static Dictionary<Type, Func<IWorkstationEnvironment, string>> EnvironmentToResourceNameDictionary =
           new Dictionary<Type, Func<IWorkstationEnvironment, string>>
            {
                { typeof(RestEnvironment), env => { return $"{env.WorkstationObjectType}Server{env.Status}";} },
                { typeof(CloudEnvironment), env => { var cloudStatus = (env as CloudEnvironment).EnvironmentState; return $"{env.WorkstationObjectType}Server{cloudStatus}";} },
                { typeof(LocalEnvironment), env => { return $"{env.WorkstationObjectType}Available";} }
            };

        public ResourceDictionary ImagesDictionary { get; set; }

        public EnvironmentToPreviewIconConverter()
        {
            // The logger is static but is reassigned each time an instance is constructed.
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is IWorkstationEnvironment))
            {
                return DependencyProperty.UnsetValue;
            }
            else if (ImagesDictionary == null)
            {
                // Only checked after the value passes the environment test, so a null input still
                // returns UnsetValue quietly.
                throw new ArgumentNullException("ImagesDictionary", "The Images Dictionary on the image converter cannot be null");
            }

            var env = value as IWorkstationEnvironment;
            var resourceType = env.GetType();

            if (EnvironmentToResourceNameDictionary.ContainsKey(resourceType))
            {
                var resourceNameByEnvironment = EnvironmentToResourceNameDictionary[resourceType].Invoke(env);

                var formate = parameter as string;
                if (!string.IsNullOrEmpty(formate))
                {
                    // The parameter must contain {0}. For example, "{0}Small" turns a name N into
                    // "NSmall".
                    resourceNameByEnvironment = string.Format(formate, resourceNameByEnvironment);
                }

                if (ImagesDictionary.Contains(resourceNameByEnvironment))
                {
                    return ImagesDictionary[resourceNameByEnvironment];
                }
                else
                {
                    _logger.WarnFormat("Failed to display precise Image by name({0}). Please double check the resource dictionary.", resourceNameByEnvironment);
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
