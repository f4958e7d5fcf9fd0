using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.AutoConnect.MMC.Data.Filters;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// filters printer targets groups - Targetgruppen müssen bei der Erweiterten Suche funktionieren. 
    /// Insbesondere für die Filter auf Printer auswählen
    /// </summary>
    public class PrinterTargetsSearchFilter : SimpleSearchFilter
    {
        /// <summary>
        /// tries to match all printer targets in the group
        /// </summary>
        public override bool IsMatch(object rootComponent, object component, string propertyName,
            object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
        {
            // A plain text match on the group itself ends the search early.
            if (base.IsMatch(rootComponent, component, propertyName, value, compareTo, bExactMatch, bAllowWildcardMatch))
            {
                return true;
            }

            TargetsFilter helper = new TargetsFilter();
            var backingData = helper.GetBackingData<TargetGroup>(rootComponent as DataEntity, value);

            // Falls back to a value that is already a Target sequence when no backing group is
            // found.
            var targets = backingData
                ?.Targets.Cast<Target>();

            if(targets == null && value is IEnumerable<Target>)
            {
                targets = (IEnumerable<Target>)value;
            }

            foreach (Target target in targets ?? new Target[] { })
            {
                try
                {
                    // Null root and component stop the base filter from applying a display filter
                    // to each target string.
                    if (base.IsMatch(null, null, propertyName, target.TargetString, compareTo, bExactMatch, bAllowWildcardMatch))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // do nothing - a failing target is simply no match
                }
            }


            return false;
        }


    }
}
