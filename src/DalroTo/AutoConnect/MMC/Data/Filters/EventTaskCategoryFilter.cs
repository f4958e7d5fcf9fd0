namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>The category of an event as its number.</summary>
    public class EventTaskCategoryFilter : DisplayableValueFilterBase
    {
    }
}
