namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>
    /// A rule's target printer, \\SERVER\printer, whose server may name a high-availability server
    /// group.
    /// </summary>
    public class ServersFilter : GroupReferenceFilter<ServerAddressGroup>
    {
        public ServersFilter() : base(nameof(RootEntity.ServerAddressList))
        {
        }

        protected override string GroupName(object source) => TargetStringServerNameFilter.ServerName(source as string);
    }
}
