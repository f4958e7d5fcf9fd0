using System;
using DalroTo.MMC.AutoConnect.Data.Validators;
using System.Net;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Data.Filters;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// Single AddressRange (IP Address) with this filter
    /// </summary>
    public class AddressRangeSearchFilterSingle : SimpleSearchFilter
    {

        /// <summary>
        /// generic match for an address range entity, including searching for patterns like [aaa.bbb.ccc.* - xxx.yyy.zz.*]
        /// </summary>
        /// <param name="component">the component to compare against - this may also be a normal string, as the mmc
        /// may return a normal string instead of its filters (only in the case of a single target or ipaddress)</param>
        public override bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // A text match first, so partial typing such as "10.0" can match before a full IP can
            // be parsed.
            if (base.IsMatch(rootComponent, component, propertyName, value, compareTo, bExactMatch, bAllowWildcardMatch))
            {
                return true;
            }

            // A component that is not an AddressRange passes null, which goes to the catch in
            // CheckIPMatch and gives no match.
            var ar = component as AddressRange;

            try
            {
                if (IpRangeValidator.CheckIPMatch(ar?.Value, compareTo as string))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // do nothing - a failing check is simply no match
            }

            return false;
        }
    }

    internal static class IpRangeValidator
    {
        /// <summary>
        /// Evaluates whether the specified IP address is in the range specified by the given string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="ip">The ip.</param>
        /// <returns></returns>
        public static bool CheckIPMatch(string value, string ip)
        {
            try
            {
                IpRange range = new IpRange(value);
                // A null ip counts as a match once the range string parses; an invalid range or IP
                // is logged and gives false.
                return ip == null || range.IsInRange(IPAddress.Parse(ip?.Trim()));
            }
            catch (Exception e)
            {
                Log.Err($"checking if IP '{ip}' is in range '{value}' failed. Error: {e}");
            }

            return false;
        }

        /// <summary>
        /// Whether the string is a valid address range.
        /// </summary>
        public static bool CheckIPMatch(string value) => CheckIPMatch(value, null);
    }

}
