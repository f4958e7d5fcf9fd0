using System;
using System.Collections;
using System.Linq;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>
    /// Shows and stores a value as it is; the filters below change only what differs.
    /// </summary>
    public abstract class DisplayableValueFilterBase : IDisplayableValueFilter, IHintGenerator
    {
        public virtual object GetDisplayableValue(DataEntity root, object source, Type outType) => source;

        public virtual object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType) => convertedSource;

        public virtual string GetHintValue(DataEntity root, object source) => GetDisplayableValue(root, source, typeof(string))?.ToString();

        public virtual string GetHintHeaderValue(object source, string name) => null;

        public virtual TOut GetBackingData<TOut>(DataEntity root, object source) where TOut : DataEntity => null;

        public virtual IEnumerable GetFiltersBackingData(DataEntity root) => null;

        public virtual Type GetFiltersBackingDataType() => null;
    }

    /// <summary>
    /// A reference to a group by its name: the groups of the root's list are what can be chosen,
    /// and the backing data of a value is the group of that name.
    /// </summary>
    public abstract class GroupReferenceFilter<TGroup> : DisplayableValueFilterBase where TGroup : DataEntity, IGroup
    {
        private readonly string listName_;

        protected GroupReferenceFilter(string listName)
        {
            listName_ = listName;
        }

        /// <summary>The group name a value refers to.</summary>
        protected virtual string GroupName(object source) => source as string;

        public override TOut GetBackingData<TOut>(DataEntity root, object source) =>
            (GetFiltersBackingData(root)?.OfType<TGroup>().FirstOrDefault(g => string.Equals(g.Name, GroupName(source), StringComparison.OrdinalIgnoreCase))) as TOut;

        public override IEnumerable GetFiltersBackingData(DataEntity root) => DataEntity.GetPropertyValue(root, listName_) as IEnumerable;

        public override Type GetFiltersBackingDataType() => typeof(TGroup);
    }
}
