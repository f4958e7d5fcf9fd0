using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>
    /// Shows a bitmask property as one check box column a bit. Each name reads
    /// "GROUP_KEY|ITEM_KEY|HEADER[|...]=0xMASK": the resource keys of the bit's group and item
    /// (shown as the column's hint), the column header and the bit. A mask of 0 makes a spacer.
    /// </summary>
    public class BitmaskPropertySplitter : IPropertySplitter
    {
        public IEnumerable<MemberDescriptor> GenerateProperties(PropertyDescriptor parent, IEnumerable<string> names, Type generalPropertyType) =>
            names.Select(name => new BitmaskPropertyDescriptor(parent, name, generalPropertyType));

        public string GetHintValue(DataEntity root, object source) => null;

        /// <summary>"Group: item" of a bit's column, from the resource keys in its name.</summary>
        public string GetHintHeaderValue(object source, string name)
        {
            var descriptor = source as BitmaskPropertyDescriptor;
            if (descriptor == null || descriptor.Mask == 0)
                return null;
            string[] parts = descriptor.Name.Split('=')[0].Split('|');
            return $"{Resources.ResourceManager.GetString(parts[0]) ?? parts[0]}: {Resources.ResourceManager.GetString(parts[1]) ?? parts[1]}";
        }
    }

    /// <summary>One bit of a bitmask property, as a property of its own.</summary>
    public class BitmaskPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type type_;

        public BitmaskPropertyDescriptor(PropertyDescriptor parent, string name, Type type)
            : base(name, parent.Attributes.Cast<Attribute>().ToArray())
        {
            Parent = parent;
            type_ = type;
            string[] parts = name.Split('=');
            Mask = int.Parse(parts[1].Trim().Substring(2), NumberStyles.HexNumber);
            Header = Mask == 0 ? MappingGridViewConstants.DummyColumnMarker : parts[0].Split('|')[2];
        }

        /// <summary>The bitmask property this bit belongs to.</summary>
        public PropertyDescriptor Parent { get; }

        public int Mask { get; }

        public string Header { get; }

        public override string DisplayName => Header;

        public override Type ComponentType => Parent.ComponentType;

        public override bool IsReadOnly => Mask == 0 || Parent.IsReadOnly;

        public override Type PropertyType => type_;

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component) => false;

        public override object GetValue(object component) => Mask != 0 && (Convert.ToInt32(Parent.GetValue(component)) & Mask) == Mask;

        public override void SetValue(object component, object value)
        {
            if (Mask == 0)
                return;
            int bits = Convert.ToInt32(Parent.GetValue(component));
            Parent.SetValue(component, Convert.ToBoolean(value) ? bits | Mask : bits & ~Mask);
            OnValueChanged(component, EventArgs.Empty);
        }
    }
}
