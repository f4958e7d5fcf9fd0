/*
 * Compares a property value with a search term through their lower-cased string forms, so an enum
 * value matches its own name in any casing; bExactMatch and bAllowWildcardMatch are ignored, and a
 * partial or wildcard term never matches.
 */
using System;
using DalroTo.MMC.CoreUI.Tools;
using System.ServiceProcess;
using System.Diagnostics;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters EventLogEntryType values
    /// </summary>
    public class EventLogEntryTypeSearchFilter : ISearchFilter
    {
        /// <summary>
        /// compares the EventLogEntryType values
        /// </summary>
        /// <param name="value">a EventLogEntryType value</param>
        /// <param name="compareTo">a EventLogEntryType value</param>
        public bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // Without a value or a term there is nothing to compare, so the result is no match.
            if (value == null || compareTo == null)
            {
                return false;
            }

            string valueName = value.ToString().ToLower();
            string compareToName = compareTo.ToString().ToLower();

            if(valueName == compareToName)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
