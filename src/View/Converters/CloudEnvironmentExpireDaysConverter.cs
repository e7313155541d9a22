/*
 * Turns a UTC expiration DateTime into display text by measuring the time left from now and
 * choosing one of several configurable format strings by the sign and size of that span. Each
 * format receives a single number through String.Format. Any band whose format string is left
 * empty falls through to return the raw TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Converts Cloud Environment Expiration Date to a string for display.
    /// </summary>
    public class CloudEnvironmentExpireDaysConverter : IValueConverter
    {
        public string WillExpireInFewDaysFormatString { get; set; }

        public string WillExpireIn24HoursFormatString { get; set; }

        public string WillExpireIn60MinutesFormatString { get; set; }

        public string ExpiredLess60MinutesFormatString { get; set; }

        public string ExpiredLess24HoursFormatString { get; set; }

        public string ExpiredLess48HoursFormatString { get; set; }

        public string ExpiredFewDaysAgoFormatString { get; set; }

        /// <summary>
        /// Returned for a missing, non-DateTime or DateTime.MinValue input. If it is empty,
        /// UnsetValue is returned, so the binding uses its fallback value.
        /// </summary>
        public string ExpiredUnknownString { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is DateTime) || ((DateTime)value) == DateTime.MinValue)
            {
                if (!String.IsNullOrEmpty(ExpiredUnknownString))
                {
                    return ExpiredUnknownString;
                }
                else
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            // Subtracts the current UTC time, so a positive span means the environment has not
            // expired yet.
            var timeUntilExpiring = ((DateTime)value) - DateTime.Now.ToUniversalTime();

            // TimeSpan.Days truncates toward zero: 2 days 5 hours gives 2, and minus 1 day 3 hours
            // gives -1. Every span shorter than a day, on either side of now, lands in the 0
            // branch.
            var timeUntilExpiringDays = timeUntilExpiring.Days;

            if (timeUntilExpiringDays > 0)
            {
                if (!String.IsNullOrEmpty(WillExpireInFewDaysFormatString))
                {
                    return String.Format(WillExpireInFewDaysFormatString, timeUntilExpiringDays);
                }
            }
            else if (timeUntilExpiringDays == 0)
            {
                // Hours and Minutes are components with the same sign as the span. For 5h20m left,
                // Hours is 5 and the 24-hour format gets 5. For 0h40m left, Hours is 0 and Minutes
                // is 40, so the 60-minute format gets 40.
                var timeUntilExpiringHours = timeUntilExpiring.Hours;

                if (timeUntilExpiringHours > 0)
                {
                    if (!String.IsNullOrEmpty(WillExpireIn24HoursFormatString))
                    {
                        return String.Format(WillExpireIn24HoursFormatString, timeUntilExpiringHours);
                    }
                }
                else if (timeUntilExpiring.Minutes >= 0)
                {
                    if (!String.IsNullOrEmpty(WillExpireIn60MinutesFormatString))
                    {
                        return String.Format(WillExpireIn60MinutesFormatString, timeUntilExpiring.Minutes);
                    }
                }
                else if (timeUntilExpiringHours < 0)
                {
                    if (!String.IsNullOrEmpty(ExpiredLess24HoursFormatString))
                    {
                        return String.Format(ExpiredLess24HoursFormatString, Math.Abs(timeUntilExpiringHours));
                    }
                }
                else if (timeUntilExpiring.Minutes < 0 && !String.IsNullOrEmpty(ExpiredLess60MinutesFormatString))
                {
                    return String.Format(ExpiredLess60MinutesFormatString, Math.Abs(timeUntilExpiring.Minutes));
                }
            }
            else if (timeUntilExpiringDays == -1)
            {
                if (!String.IsNullOrEmpty(ExpiredLess48HoursFormatString))
                {
                    return String.Format(ExpiredLess48HoursFormatString, Math.Abs(timeUntilExpiringDays));
                }
            }
            else if (!String.IsNullOrEmpty(ExpiredFewDaysAgoFormatString))
            {
                return String.Format(ExpiredFewDaysAgoFormatString, Math.Abs(timeUntilExpiringDays));
            }

            // Reached only when the matching band's format string is empty. The TimeSpan itself is
            // returned and the target's default string conversion displays it.
            return timeUntilExpiring;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
