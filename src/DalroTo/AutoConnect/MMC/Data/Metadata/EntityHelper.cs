/*
 * Copies property values between objects by name, and adapts a PropertyDescriptor so that
 * consumers see a different property type. ReplicateViaProperties writes each public property of
 * source to the same-named property of target. OverridenTypePropertyDescriptor wraps an original
 * descriptor, and most members delegate to it. PropertyType reports NewType instead. GetValue and
 * SetValue translate between the stored and shown types, using either an IDisplayableValueFilter
 * given the backing DataEntity root or the original converter.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.Data.Metadata
{
    internal static class EntityHelper
    {
        /// <summary>
        /// Runtime types are used rather than TS and TT, so properties of derived types are copied
        /// too, and extra target properties are left untouched. If a property is missing, an
        /// InvalidDataException is thrown and values already copied stay set.
        /// </summary>
        public static void ReplicateViaProperties<TS, TT>(TS source, TT target)
        {
            var srcType = source.GetType();
            var targetType = target.GetType();
            foreach (var srcProp in srcType.GetProperties())
            {
                var targetProp = targetType.GetProperty(srcProp.Name);
                if (targetProp == null)
                    throw new InvalidDataException($"Property {srcProp.Name} is missing in type {targetType.Name}");
                targetProp.SetValue(target, srcProp.GetValue(source, null), null);
            }
        }
    }

    class OverridenTypePropertyDescriptor : PropertyDescriptor
    {
        #region Fields
        public PropertyDescriptor OriginalPropertyDescriptor { get; private set; }
        public Type NewType { get; private set; }
        public IDisplayableValueFilter ValueFilter { get; private set; }
        #endregion

        #region BackingDataRoot

        private DataEntity BackingDataRoot_;

        private DataEntity BackingDataRoot { get { return BackingDataRoot_; } set { BackingDataRoot_ = value; } }
        #endregion

        public OverridenTypePropertyDescriptor(DataEntity backingDataRoot, MemberDescriptor descr, Type newType, IDisplayableValueFilter filter)
            : base(descr)
        {
            BackingDataRoot = backingDataRoot;
            OriginalPropertyDescriptor = descr as PropertyDescriptor;
            // A null newType keeps the original property type.
            NewType = newType ?? OriginalPropertyDescriptor?.PropertyType;
            ValueFilter = filter;
        }

        public override bool IsReadOnly { get { return OriginalPropertyDescriptor.IsReadOnly; } }

        public override Type ComponentType { get { return OriginalPropertyDescriptor.ComponentType; } }

        public override Type PropertyType { get { return NewType; } }

        public override bool CanResetValue(object component) { return OriginalPropertyDescriptor.CanResetValue(component); }

        public override void ResetValue(object component) { OriginalPropertyDescriptor.ResetValue(component); }

        public override bool ShouldSerializeValue(object component) { return OriginalPropertyDescriptor.ShouldSerializeValue(component); }

        public override AttributeCollection Attributes
        {
            // A new collection is built on each read, so DesignOnlyAttribute(true) is added to the
            // result without altering the original descriptor's attributes.
            get
            {
                var originalCollection = OriginalPropertyDescriptor.Attributes.Cast<Attribute>().ToList();
                originalCollection.Add(new DesignOnlyAttribute(true));
                return new AttributeCollection(originalCollection.ToArray());
            }
        }
        public override string DisplayName
        {
            get
            {
                return OriginalPropertyDescriptor.DisplayName;
            }
        }

        public override string Name { get { return OriginalPropertyDescriptor.Name; } }

        /// <summary>
        /// Without a filter, the original converter turns the raw value into NewType when it can;
        /// otherwise the raw value is returned as is. With a filter, the filter alone decides,
        /// receiving BackingDataRoot, the raw value and NewType.
        /// </summary>
        public override object GetValue(object component)
        {
            var orig = OriginalPropertyDescriptor.GetValue(component);
            if (ValueFilter == null)
            {
                if (OriginalPropertyDescriptor.Converter != null &&
                    OriginalPropertyDescriptor.Converter.CanConvertTo(NewType))
                    return OriginalPropertyDescriptor.Converter.ConvertTo(orig, NewType);
                else
                    return orig;
            }
            else
            {
                return ValueFilter.GetDisplayableValue(BackingDataRoot, orig, NewType);
            }
        }

        /// <summary>
        /// value is first converted to the original property type with Convert.ChangeType; for
        /// example, a shown string "5" on an int property becomes 5. A filter then receives both
        /// the raw and the converted value and may replace the result, and a null from it keeps the
        /// converted value. Failures are logged and then rethrown.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            try
            {
                var res = Convert.ChangeType(value, OriginalPropertyDescriptor.PropertyType);
                if (ValueFilter != null)
                    res = ValueFilter.GetPersistableValue(BackingDataRoot, value, res, res?.GetType()) ?? res;
                OriginalPropertyDescriptor.SetValue(component, res);
            }
            catch (Exception e)
            {
                Log.Err(e);
                throw e;
            }
        }
    }
}
