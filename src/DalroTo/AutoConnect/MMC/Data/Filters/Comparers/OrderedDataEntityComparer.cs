/*
 * Orders items that implement IHasOrder by their Order value, lowest first.
 */
using System.Collections.Generic;

namespace DalroTo.AutoConnect.MMC.Data.Filters.Comparers
{
    /// <summary>Sorts entities by their Order.</summary>
    public class OrderedDataEntityComparer<T> : IComparer<T> where T : IHasOrder
    {
        public int Compare(T x, T y) => x.Order.CompareTo(y.Order);
    }
}
