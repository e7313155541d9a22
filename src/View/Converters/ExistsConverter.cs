using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Workstation.Utils;

namespace Workstation.View.Converters
{
    public class ExistsConverter : IValueConverter
    {
        private Type _targetType = null;
        private MethodInfo _checkExistsMethodInfo = null;

        public object SourceCollection { get; set; }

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
            // A Type passed as parameter overrides the binding's target type.
            if (parameter is Type)
                targetType = parameter as Type;

            // The first type seen is fixed for this converter's lifetime; calls with any other
            // type return false, because the generic method is built and cached for that one type.
            if (_targetType == null)
                _targetType = targetType;

            if (_targetType == targetType)
                return GetCheckExistsMethod().Invoke(this, new[] { value });

            return false;
        }

        private MethodInfo GetCheckExistsMethod()
        {
            // Resolved by name through reflection: renaming CheckExists breaks this lookup.
            return _checkExistsMethodInfo ?? (_checkExistsMethodInfo = GetType().GetMethod("CheckExists", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(_targetType));
        }

        /// <summary>
        /// Tests if the target parameter exist in the generic collection.
        /// This method is assigned to a MethodInfo property to take advantage of the caching mechanism to avoid uncontrolled memory growth.
        /// In addition, the IEnumerable has to be casted, instead of IEnumerable that is nongeneric, because LINQ can only handle generic IEnumerables.
        ///  https://stackoverflow.com/questions/9126244/linq-extension-methods-any-vs-contains
        /// </summary>
        /// <param name="target"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private bool CheckExists<T>(T target)
        {
            // If SourceCollection does not implement IEnumerable of T, the cast yields null, which
            // IsEmpty must treat as empty.
            var genericCollection = SourceCollection as IEnumerable<T>;
            // Equality uses object.Equals, so element types need value equality for matches beyond
            // reference identity.
            return (!genericCollection.IsEmpty()) && genericCollection.Any(e => Equals(e, target));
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
            throw new NotImplementedException();
        }
    }
}
