using System;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>The result of a printer operation: a mark for success (0) or failure, the code as hint.</summary>
    public class EventPrinterStateFilter : DisplayableValueFilterBase
    {
        public override object GetDisplayableValue(DataEntity root, object source, Type outType)
        {
            if (!(source is int))
                return source;
            return new MappingGridViewImage { Image = ((int)source == 0 ? Resources.eventlogInfo : Resources.eventlogError).ToBitmap(), Text = source.ToString() };
        }

        public override string GetHintValue(DataEntity root, object source) => (source as MappingGridViewImage)?.Text ?? source?.ToString();
    }
}
