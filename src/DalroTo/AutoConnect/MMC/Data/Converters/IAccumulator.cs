/*
 * Declares one method turning a collection and a property name into a single string.
 */
namespace DalroTo.AutoConnect.MMC.Data.Converters
{
    using System.Collections;

    public interface IAccumulator
    {
        string Accumulate(ICollection col, string displayablePropertyName);
    }
}
