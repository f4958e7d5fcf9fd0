using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Data.Filters;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// Groups of address range entities (IP addresses) are way harder to filter than single addresses
    /// . To filter against an IP address, we have to iterate through all entities contained in this group
    /// and check if the IP address is matching
    /// </summary>
    public class AddressRangeSearchFilter : SimpleSearchFilter
    {

        /// <summary>
        /// if the specified component is a group itself, we'll have to run the default action (checking
        /// aginst ToString) AND then iterate throuh all items of this group and see if one of the IP addresses
        /// matches
        /// </summary>
        /// <param name="component">the component to compare against - this may also be a normal string, as the mmc
        /// may return a normal string instead of its filters (only in the case of a single target or ipaddress)</param>
        public override bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // A plain text match on the value is enough to count as a match.
            if (base.IsMatch(rootComponent, component, propertyName, value, compareTo, bExactMatch, bAllowWildcardMatch))
            {
                return true;
            }

            // Order of sources: the group component, then backing data found from the value, then
            // a value that is already a range list, then a single range built from a string value.
            var addresses = (component as AddressRangeGroup)
                    ?.Addresses.Cast<AddressRange>()
                    ?? new AddressRangeFilter().GetBackingData<AddressRangeGroup>(rootComponent as DataEntity, value)?.Addresses;

            if (addresses == null && value is IEnumerable<AddressRange>)
            {
                addresses = (IEnumerable<AddressRange>)value;
            }

            if (addresses == null && value is string)
            {
                addresses = new List<AddressRange> {
                    new AddressRange
                    {
                        Value = (string)value
                    }
                };
            }

            foreach (AddressRange range in addresses ?? new AddressRange[] {})
            {
                try
                {
                    // A single range that contains the searched IP is enough; a null compareTo
                    // matches any range that parses.
                    if (IpRangeValidator.CheckIPMatch(range.Value, compareTo as string))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // do nothing - a failing address is simply no match
                }
            }


            return false;
        }

    }
}
