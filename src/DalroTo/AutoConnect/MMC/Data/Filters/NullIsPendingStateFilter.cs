using System;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A value not read yet (null) shows as pending.</summary>
    public class NullIsPendingStateFilter : DisplayableValueFilterBase
    {
        public override object GetDisplayableValue(DataEntity root, object source, Type outType) =>
            source ?? ServerStatus.Pending.GetDisplayName();
    }
}
