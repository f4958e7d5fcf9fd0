namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>The operation on a printer as its number.</summary>
    public class EventPrinterOperationFilter : DisplayableValueFilterBase
    {
    }
}
