using System;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters numeric properties - will try to convert both, the properties value
    /// and the "compare to" string into a long and then only performs an "exact match"
    /// comparison
    /// </summary>
    public class NumericSearchFilter : ISearchFilter
    {
        /// <summary>
        /// tries to convert value to long and then performs exact compare with compareTo
        /// </summary>
        public bool IsMatch(object rootComponent, object component, string propertyName,
            object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            try
            {
                // Any conversion or parse failure, including null or non-numeric input, is caught
                // and counts as no match.
                long value1 = Convert.ToInt64(value);
                // compareTo must be a string; other types become null, Parse throws, and the
                // result is no match.
                long value2 = Int64.Parse(compareTo as string);
                return value1 == value2;
            }
            catch
            {
            }

            return false;
        }
    }
}
