/*
 * Declares a test of whether a property value matches a comparison value, exactly or by wildcard.
 */
namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    public interface ISearchFilter
    {
        bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch);
    }
}
