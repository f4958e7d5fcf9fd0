using System;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters boolean properties - will try to convert both, the properties value
    /// and the "compare to" string into an int and then only performs an "exact match"
    /// comparison
    ///</summary>
    public class BooleanSearchFilter : SimpleSearchFilter
    {
        /// <summary>
        /// tries to convert value to bool and then performs exact compare with compareTo
        /// </summary>
        public override bool IsMatch(object rootComponent, object component, string propertyName, object value,
            object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // If either side is null, the plain text comparison decides instead.
            if (value == null || compareTo == null)
            {
                return base.IsMatch(rootComponent, component, propertyName, value, compareTo, bExactMatch, bAllowWildcardMatch);
            }

            int value1 = Convert.ToInt32(value);

            // -1 never equals a converted bool (0 or 1), so input other than "true" or "false"
            // never matches.
            int value2 = -1;
            bool parsedBool;
            // Boolean.TryParse ignores case, so "True" and "TRUE" both count as 1.
            if (Boolean.TryParse(compareTo as string ?? string.Empty, out parsedBool))
            {
                value2 = parsedBool ? 1 : 0;
            }

            return value1 == value2;
        }

    }
}
