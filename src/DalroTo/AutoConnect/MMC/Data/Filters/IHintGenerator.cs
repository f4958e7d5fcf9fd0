/*
 * Declares hint generation, giving a hint string for a value and a header string, plus a splitter
 * that also builds member descriptors for named properties under a parent property descriptor.
 */
namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IHintGenerator
    {
        string GetHintValue(DataEntity root, object source);
        string GetHintHeaderValue(object source, string name);
    }

    public interface IPropertySplitter : IHintGenerator
    {
        IEnumerable<MemberDescriptor> GenerateProperties(PropertyDescriptor parent, IEnumerable<string> names, Type generalPropertyType);
    }
}
