/*
 * Two accumulators turn a collection of data entities into one display string. Each reads a named
 * property by reflection from at most the first five entries, joins the values with "; ", and
 * appends "; ..." when there are more. The network-printer variant first passes each value through
 * a server-name filter.
 */
using System.Collections;
using System.Linq;
using System.Reflection;

namespace DalroTo.AutoConnect.MMC.Data.Converters
{
    public class CollectionAccumulator : IAccumulator
    {
        public string Accumulate(System.Collections.ICollection col, string displayablePropertyName)
        {
            if (col.Count > 0)
            {
                // For seven entries, five values are joined and "; ..." follows because 7 > 5.
                // Exactly five entries get no suffix. An empty collection returns null, not an
                // empty string.
                return string.Format("{0}{1}",
                string.Join("; ",
                    col.Cast<DataEntity>().Take(5)
                        .Select(e => GetValueOfProp(e, displayablePropertyName))
                        .Cast<string>()
                        .ToArray()),
                col.Count > 5 ? "; ..." : "");
            }

            return null;
        }

        static object GetValueOfProp(DataEntity e, string prop)
        {
            // A missing property gives null through the ?. operator, and Join renders that as an
            // empty segment.
            return e.GetType().GetProperty(prop)?.GetValue(e, new object[] { });
        }
    }

    public class NetworkPrintersAccumulator : IAccumulator
    {
        public string Accumulate(ICollection col, string displayablePropertyName)
        {
            Filters.TargetStringServerNameFilter nameFltr = new Filters.TargetStringServerNameFilter();
            
            if (col.Count > 0)
            {
                return string.Format("{0}{1}",
                string.Join("; ",
                    col.Cast<DataEntity>().Take(5)
                        .Select(e => nameFltr.GetDisplayableValue(null, GetValueOfProp(e, displayablePropertyName), null))
                        .Cast<string>()
                        .ToArray()),
                col.Count > 5 ? "; ..." : "");
            }

            return null;
        }

        static object GetValueOfProp(DataEntity e, string prop)
        {
            return e.GetType().GetProperty(prop)?.GetValue(e, new object[] { });
        }
    }
}
