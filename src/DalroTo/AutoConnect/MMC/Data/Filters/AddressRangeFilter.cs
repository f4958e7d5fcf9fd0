namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A rule's address group, referred to by name.</summary>
    public class AddressRangeFilter : GroupReferenceFilter<AddressRangeGroup>
    {
        public AddressRangeFilter() : base(nameof(RootEntity.AddressRangeList))
        {
        }
    }
}
