using System;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters time properties for example when searching for specific expiration dates of ip addresses and so on...
    /// </summary>
    public class DateTimeSearchFilter : ISearchFilter
    {

        /// <summary>
        /// compares a specified DateTime (will be instrumentalized by filtering against "&lt; {TimeSpan}")
        /// </summary>
        /// <param name="value">a DateTime object instance</param>
        /// <param name="compareTo">a string containing "&lt; {TimeSpan}"</param>
        public bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // A value that is not a DateTime counts as DateTime.MinValue, which lies beyond any
            // span.
            var dt = value as DateTime? ?? DateTime.MinValue;

            TimeSpan tspan;
            if (!TimeSpan.TryParse((compareTo as string)?.TrimStart('<', ' '), out tspan))
            {
                return false;
            }

            // Matches when the date lies within tspan of now, before or after; for example, a
            // date 10 days away matches "< 14.00:00:00" but not "< 7.00:00:00".
            return ((dt - DateTime.Now).Duration().CompareTo(tspan) < 0);
        }
    }
}
