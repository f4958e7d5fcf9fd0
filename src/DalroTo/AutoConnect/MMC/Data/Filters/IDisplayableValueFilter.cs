/*
 * Declares a filter that converts a value to a displayable form and back to a persistable one
 * against a root entity, and exposes its own backing data and that data's type.
 */
namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    using System;

    public interface IDisplayableValueFilter : IHintGenerator
    {
        object GetDisplayableValue(DataEntity root, object source, Type outType);
        object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType);
        TOut GetBackingData<TOut>(DataEntity root, object source) where TOut : DataEntity;
        System.Collections.IEnumerable GetFiltersBackingData(DataEntity root);
        Type GetFiltersBackingDataType();
    }
}
