/*
 * Translates a server status between its stored int and its display name.
 */
using System;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A server's status, stored as a number, shown by name.</summary>
    public class ServerStatusFilter : DisplayableValueFilterBase
    {
        /// <summary>
        /// Input that is not an int, null included, is shown unchanged.
        /// </summary>
        public override object GetDisplayableValue(DataEntity root, object source, Type outType) =>
            source is int ? ((ServerStatus)(int)source).GetDisplayName() : source;

        /// <summary>
        /// A chosen ServerStatus is stored as its int.
        /// </summary>
        public override object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType) =>
            source is ServerStatus ? (int)(ServerStatus)source : convertedSource;
    }
}
