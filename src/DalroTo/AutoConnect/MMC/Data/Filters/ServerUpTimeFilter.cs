using System;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A server's uptime, stored as a time span (d.hh:mm:ss), shown as days, hours and minutes.</summary>
    public class ServerUpTimeFilter : DisplayableValueFilterBase
    {
        public override object GetDisplayableValue(DataEntity root, object source, Type outType)
        {
            TimeSpan uptime;
            return TimeSpan.TryParse(source as string, out uptime) ? $"{(int)uptime.TotalDays} d {uptime.Hours:00}:{uptime.Minutes:00}" : source;
        }
    }
}
