using System;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters numeric properties - will try to convert both, the properties value
    /// and the "compare to" string into an int and then only performs a bit compare
    /// </summary>
    public class BitmaskSearchFilter : ISearchFilter
    {
        /// <summary>
        /// tries to convert value to int and performs a bit compare with the int value of compareTo
        /// returns true if the searched value matches the bitmask
        /// </summary>
        public bool IsMatch(object rootComponent, object component, string propertyName,
            object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            try
            {
                int value1 = Convert.ToInt32(value);
                int value2 = Int32.Parse(compareTo as string);
                // Matches when every bit set in the search mask is set in the value; for example,
                // value 13 and mask 5 give 13 & 5 = 5, a match.
                return (value1 & value2) == value2;
            }
            catch
            {
            }

            return false;
        }
    }
}
