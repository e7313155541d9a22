/*
 * Turns a certificate expiry DateTime into a localized "time left" message for WPF bindings. The
 * gap to DateTime.UtcNow picks the message: hours, minutes or seconds under one day, days under
 * thirty days, and calendar months or years beyond that. The wording comes from the format-string
 * properties, which are set from XAML. GetTotalMonthsFrom supplies the month count for the longest
 * range. When no message applies, Convert returns the raw TimeSpan.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class CertificateExpiredDaysConverter : IValueConverter
    {
        /// <summary>
        /// Each *FormatString is passed to string.Format with one number as {0}. If one is null or
        /// empty, its case falls through and Convert returns the raw TimeSpan.
        /// </summary>
        public string WillExpireInFewYearsFormatString { get; set; }
        public string WillExpireInLessThan2YearsFormatString { get; set; }
        public string WillExpireInLessThan1YearFormatString { get; set; }
        public string WillExpireInLessThan1MonthFormatString { get; set; }
        public string WillExpireInLessThan2DaysFormatString { get; set; }
        public string WillExpireIn24HoursFormatString { get; set; }
        public string WillExpireInLess60MinutesFormatString { get; set; }
        public string WillExpireInLess60SecondsFormatString { get; set; }
        public string WillExpireToday { get; set; }
        /// <summary>
        /// Returned verbatim, not formatted, once the expiry time has been reached or passed.
        /// </summary>
        public string IsExpired { get; set; }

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
            // A null or non-DateTime input yields UnsetValue, so the binding falls back to its
            // FallbackValue.
            if (value == null || !(value is DateTime))
                return DependencyProperty.UnsetValue;

            var utcNow = DateTime.UtcNow;
            // The value is subtracted from UtcNow without any Kind conversion, so it is read as a
            // UTC time.
            TimeSpan interval = ((DateTime)value) - utcNow;
            var days = interval.Days;
            // Days truncates toward zero, so this branch takes every past date and any future time
            // less than one full day away. For past times Hours, Minutes and Seconds are zero or
            // negative, which leads to IsExpired.
            if (days <= 0)
            {
                if (interval.Hours > 0)
                {
                    if (!string.IsNullOrEmpty(WillExpireIn24HoursFormatString))
                        return string.Format(WillExpireIn24HoursFormatString, interval.Hours);
                }
                else
                {
                    if (interval.Minutes > 0)
                    {
                        if (!string.IsNullOrEmpty(WillExpireInLess60MinutesFormatString))
                            return string.Format(WillExpireInLess60MinutesFormatString, interval.Minutes);
                    }
                    else
                    {
                        if (interval.Seconds > 0)
                        {
                            if (!string.IsNullOrEmpty(WillExpireInLess60SecondsFormatString))
                                return string.Format(WillExpireInLess60SecondsFormatString, interval.Seconds);
                        }
                        else
                        {
                            // Reached when the interval is zero or negative in all of hours,
                            // minutes and seconds.
                            if (!string.IsNullOrEmpty(IsExpired))
                                return IsExpired;
                        }
                    }
                }
            }
            else if (days < 30)
            {
                // Exactly one whole day left uses the "less than 2 days" text; 2 to 29 days use
                // the "less than 1 month" text.
                if (interval.Days > 1)
                {
                    if (!string.IsNullOrEmpty(WillExpireInLessThan1MonthFormatString))
                        return string.Format(WillExpireInLessThan1MonthFormatString, interval.Days);
                }
                else
                {
                    if (!string.IsNullOrEmpty(WillExpireInLessThan2DaysFormatString))
                        return string.Format(WillExpireInLessThan2DaysFormatString, interval.Days);
                }
            }
            else
            {
                // From 30 days on, whole calendar months are counted instead of days.
                var diffMonths = GetTotalMonthsFrom(utcNow, (DateTime)value);

                // For example, 30 months gives 30 / 12 = 2 years by integer division. 13 to 23
                // months is always shown as 1. Twelve or fewer months show the count itself, which
                // can be 0, e.g. Jan 1 to Jan 31.
                if (diffMonths > 23)
                {
                    if (!string.IsNullOrEmpty(WillExpireInFewYearsFormatString))
                        return string.Format(WillExpireInFewYearsFormatString, diffMonths / 12);
                }
                else if (diffMonths > 12)
                {
                    if (!string.IsNullOrEmpty(WillExpireInLessThan2YearsFormatString))
                        return string.Format(WillExpireInLessThan2YearsFormatString, 1);
                }
                else
                {
                    if (!string.IsNullOrEmpty(WillExpireInLessThan1YearFormatString))
                        return string.Format(WillExpireInLessThan1YearFormatString, diffMonths);
                }
            }
            // Fallback when the chosen case has no format string set.
            return interval;
        }

        /// <summary>
        /// Counts whole calendar months between the date parts, in either argument order, by
        /// stepping AddMonths from the earlier date until it passes the later one. For example, Jan
        /// 15 to Apr 14: Feb 15 and Mar 15 fit, Apr 15 does not, so counter ends at 3 and the
        /// method returns 2.
        /// </summary>
        private int GetTotalMonthsFrom(DateTime dt1, DateTime dt2)
        {
            DateTime startTime = dt1 > dt2 ? dt2.Date : dt1.Date;
            DateTime endTime = dt1 > dt2 ? dt1.Date : dt2.Date;
            int counter = 1;
            while (startTime.AddMonths(counter) <= endTime)
            {
                counter++;
            }
            return counter - 1;
        }
        
        /// <summary>
        /// One-way conversion only.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
