/*
 * Search filter registered for every property ("*") that matches server, target or address range
 * groups unless they are a plain single-item group: it matches a group with several items or one
 * whose item differs from the group name.
 */
using System.Linq;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    public class SingleItemGroupsPropertyFilter : FilterProperty, ISearchFilter
    {

        public SingleItemGroupsPropertyFilter()
        {
            PropertyName = "*";
            FilterInstance = this;
            Identity = "{DA6D00D1-D9E4-4AB1-9913-7A1C819D80AC}";
        }

        #region ISearchFilter Members

        public bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            var server = component as IGroup<ServerAddress>;
            var target = component as IGroup<Target>;
            var address = component as IGroup<AddressRange>;

            // The first group kind with a non-null item list decides; an empty group fails both
            // tests, and a component of any other kind never matches.
            if (server?.Items != null)
            {
                return server.Items.Count > 1 || server.Items.Any(x => x.ServerName != ((ServerAddressGroup)server).Name);
            }
            if (target?.Items != null)
            {
                return target.Items.Count > 1 || target.Items.Any(x => x.TargetString != ((TargetGroup)target).Name);
            }
            if (address?.Items != null)
            {
                return address.Items.Count > 1 || address.Items.Any(x => x.Value != ((AddressRangeGroup)address).Name);
            }
            return false;
        }

        #endregion
    }
}
