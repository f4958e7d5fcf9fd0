namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A rule's printer group, referred to by name.</summary>
    public class TargetsFilter : GroupReferenceFilter<TargetGroup>
    {
        public TargetsFilter() : base(nameof(RootEntity.TargetList))
        {
        }
    }
}
