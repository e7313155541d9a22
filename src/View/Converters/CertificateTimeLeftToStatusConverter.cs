/*
 * Maps a certificate expiry DateTime to a CertificateStatus for WPF bindings. It uses the same
 * thresholds against DateTime.UtcNow as CertificateExpiredDaysConverter: Expired once the time is
 * reached, SoonToExpire for anything under 30 days, and NotFound otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Workstation.ViewModel.Enums;

namespace Workstation.View.Converters
{
    public class CertificateTimeLeftToStatusConverter : IValueConverter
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
            if (value == null || !(value is DateTime))
                return DependencyProperty.UnsetValue;

            TimeSpan interval = ((DateTime)value) - DateTime.UtcNow;
            var days = interval.Days;
            // Days truncates toward zero, so past times and future times under one day both land
            // here. Any positive hour, minute or second left means SoonToExpire, and only a zero
            // or negative remainder means Expired.
            if (days <= 0)
            {
                if (interval.Hours > 0)
                {
                    return CertificateStatus.SoonToExpire;
                }
                if (interval.Minutes > 0)
                {
                    return CertificateStatus.SoonToExpire;
                }
                if (interval.Seconds > 0)
                {
                    return CertificateStatus.SoonToExpire;
                }
                return CertificateStatus.Expired;
            }
            if (days < 30)
            {
                return CertificateStatus.SoonToExpire;
            }
            // From 30 whole days onward, NotFound is returned as the value.
            return CertificateStatus.NotFound;
        }

        /// <summary>
        /// <see cref="IValueConverter"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // One-way conversion only.
            throw new System.NotImplementedException();
        }
    }
}
