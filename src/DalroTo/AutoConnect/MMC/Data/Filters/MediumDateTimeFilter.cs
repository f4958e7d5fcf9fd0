using System;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A point in time shown with the short date and the long time of the user's culture.</summary>
    public class MediumDateTimeFilter : DisplayableValueFilterBase
    {
        public override object GetDisplayableValue(DataEntity root, object source, Type outType) =>
            source is DateTime ? ((DateTime)source).ToString("G") : source;
    }
}
