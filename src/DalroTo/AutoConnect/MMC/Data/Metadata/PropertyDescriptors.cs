using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.Data.Converters;
using System.Collections;

namespace DalroTo.AutoConnect.MMC.Data.Metadata
{
    /// <summary>
    /// Descriptor that shows a collection property as one string value, built by running an
    /// accumulator over the collection's items.
    /// </summary>
    class AccumulatedPropertyPropertyDescriptor : OverridenTypePropertyDescriptor
    {
        /// <summary>
        /// returns the accumulator associated with this instance
        /// </summary>
        public IAccumulator Accumulator { get; private set; }
        /// <summary>
        /// the name of the property to accumulate
        /// </summary>
        public String AccuPropertyName { get; private set; }

        /// <summary>
        /// constructor wrapper
        /// </summary>
        /// <param name="backingDataRoot"></param>
        /// <param name="descr"></param>
        /// <param name="newType"></param>
        /// <param name="accu"></param>
        /// <param name="propName"></param>
        public AccumulatedPropertyPropertyDescriptor(DataEntity backingDataRoot, MemberDescriptor descr,
            Type newType, IAccumulator accu, string propName)
            : base(backingDataRoot, descr, newType, null)
        {
            Accumulator = accu;
            AccuPropertyName = propName;
        }

        /// <summary>
        /// returns a fake info value by accumulating the specified property
        /// </summary>
        /// <returns>the fake value</returns>
        public override object GetValue(object component)
        {
            object valueWillBeConverted = OriginalPropertyDescriptor.GetValue(component);
            // A missing accumulator yields null, and a value that is not an ICollection reaches
            // Accumulate as null.
            return Accumulator?.Accumulate(valueWillBeConverted as ICollection, AccuPropertyName);
        }

    }

    /// <summary>
    /// Generic implementation of the ICustomTypeDescriptor interface.
    /// Usually one wants to override the GetProperties method and return
    /// a special set of DescriptorSettings instead of the original properties
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataEntityTypeDescriptor<T> : System.ComponentModel.ICustomTypeDescriptor
    {
        /// <summary>
        /// Passed to every descriptor created here so overridden values can be resolved against the
        /// same data root.
        /// </summary>
        DataEntity _backingDataRoot;

        /// <summary>
        /// Constructor wrapper...
        /// </summary>
        /// <param name="backingDataRoot"></param>
        public DataEntityTypeDescriptor(DataEntity backingDataRoot)
        {
            _backingDataRoot = backingDataRoot;
        }

        /// <summary>
        /// intercepts the GetAttributes call and unwrappes the instance
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(typeof(T));
        }
        /// <summary>
        /// intercepts the GetClassName call and unwrappes the instance
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(typeof(T));
        }
        /// <summary>
        /// intercepts the GetComponentName call and unwrappes the instance
        /// </summary>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(typeof(T));
        }
        /// <summary>
        /// intercepts the GetConverter call and unwrappes the instance
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(typeof(T));
        }
        /// <summary>
        /// intercepts the GetDefaultEvent call and unwrappes the instance
        /// </summary>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(typeof(T));
        }
        /// <summary>
        /// intercepts the GetDefaultProperty call and unwrappes the instance
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(typeof(T));
        }
        /// <summary>
        /// intercepts the GetEditor call and unwrappes the instance
        /// </summary>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(typeof(T), editorBaseType);
        }
        /// <summary>
        /// intercepts the GetEvents call and unwrappes the instance
        /// </summary>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(typeof(T));
        }
        /// <summary>
        /// intercepts the GetEvents call and unwrappes the instance
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(typeof(T), attributes);
        }


        /// <summary>
        /// Attributes of type T0 on the descriptor, in declaration order; empty when there are
        /// none.
        /// </summary>
        private static IEnumerable<T0> GetAttr<T0>(PropertyDescriptor desc)
        {
            return desc.Attributes.OfType<T0>();
        }

        /// <summary>
        /// Creates the displayable properties for the specific object. Will return several properties if the
        /// item is to be splittable, or an object other than the real object should be displayed...
        /// </summary>
        /// <param name="prop">the property to create displayable properties from</param>
        private IEnumerable<PropertyDescriptor> CreateDisplayableProperties(PropertyDescriptor prop)
        {
            /* when its a collection, we will only create a property that represents the 
             * accumulated value */
            if (typeof(ICollection).IsAssignableFrom(prop.PropertyType))
            {
                // A collection without AccumulateCollectionAttribute produces no descriptor at
                // all, so it drops out of the grid.
                var attribute = GetAttr<AccumulateCollectionAttribute>(prop).FirstOrDefault();
                if (attribute != null)
                {
                    // A new accumulator instance is created for each descriptor; if the attribute
                    // type is not an IAccumulator, acc is null and GetValue returns null.
                    var acc = Activator.CreateInstance(attribute.Type) as IAccumulator;
                    yield return new AccumulatedPropertyPropertyDescriptor(_backingDataRoot, prop,
                        typeof(string), acc, attribute.PropertyName);
                }
                // Collections never reach the splitter or type-override handling below.
                yield break;
            }

            var splitterAttributes = GetAttr<SplitPropertyAttribute>(prop);
            var filterAttributes = GetAttr<TypeFilterAttribute>(prop);
            var asAttributes = GetAttr<InterpretAsTypeAttribute>(prop);

            // Without a splitter the property is returned once, wrapped only when a type override
            // or display filter applies.
            if (!splitterAttributes.Any())
            {
                IDisplayableValueFilter filterInstance = null;
                if (filterAttributes.Any())
                {
                    // Only the first TypeFilterAttribute counts; a filter type that is not an
                    // IDisplayableValueFilter leaves filterInstance null.
                    filterInstance = Activator.CreateInstance(filterAttributes.First().FilterType) as IDisplayableValueFilter;
                }
                Type newType = asAttributes.FirstOrDefault()?.TargetType;
                if (newType != null || filterInstance != null)
                {
                    // Plain properties are passed on unchanged, so only decorated ones carry the
                    // wrapper.
                    prop = new OverridenTypePropertyDescriptor(_backingDataRoot, prop, newType, filterInstance);
                }

                yield return prop;
                yield break;
            }

            // Only the first SplitPropertyAttribute is used; one property may turn into several
            // columns.
            var att = splitterAttributes.First();
            IPropertySplitter splitter = Activator.CreateInstance(att.SplitFilter) as IPropertySplitter;

            foreach (var temp in splitter.GenerateProperties(prop, att.Names, att.AtomicType))
            {
                // Items that are not PropertyDescriptor instances come out as null entries.
                yield return temp as PropertyDescriptor;
            }
        }


        /// <summary>
        /// returns the props of the class. if the class returns a property with a splitter attribute, a derived 
        /// property descriptor is being created with the proper name and sometimes a changed type
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {
            // Properties are read from the type T, not from an instance, so every entity of T
            // shows the same column set.
            var processedProperties = TypeDescriptor.GetProperties(typeof(T));
            // Capacity is a guess; splitting can produce more descriptors and collections can
            // produce fewer.
            List<PropertyDescriptor> returnDescriptors = new List<PropertyDescriptor>(processedProperties.Count);

            foreach (PropertyDescriptor pd in processedProperties)
            {
                returnDescriptors.AddRange(CreateDisplayableProperties(pd));
            }

            return new PropertyDescriptorCollection(returnDescriptors.ToArray());
        }

        /// <summary>
        /// intercepts the GetProperties call and unwrappes the instance
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Unlike the parameterless overload, this one applies no splitting, accumulation or
            // type override.
            return TypeDescriptor.GetProperties(typeof(T), attributes);
        }
        /// <summary>
        /// intercepts the GetPropertyOwner call and returns null
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return null;
        }


        /// <summary>
        /// A TypeFilterAttribute takes precedence over a SplitPropertyAttribute when both are
        /// present.
        /// </summary>
        private Type GetHintGeneratingType(PropertyDescriptor descr)
        {
            var filterType = descr.Attributes.OfType<TypeFilterAttribute>().FirstOrDefault();
            if (filterType != null)
            {
                return filterType.FilterType;
            }

            var splitAttribute = descr.Attributes.OfType<SplitPropertyAttribute>().FirstOrDefault();
            if (splitAttribute != null)
            {
                return splitAttribute.SplitFilter;
            }

            return null;
        }

        /// <summary>
        /// Will determine a "hint" for a given property - this may be a date AND time for a 
        /// date property (DateFilter is an IHintGenerator), or a time for a TimeSpan instance
        /// - when bIsHeader is false, the function will return the property value - when it is true, the
        /// header as it is being displayed in the list view
        /// </summary>
        /// <param name="descr"></param>
        /// <param name="bIsHeader"></param>
        /// <returns>a hint (string) for the specified property or null, if there is none</returns>
        public string GetHint(DataEntity data, PropertyDescriptor descr, bool bIsHeader)
        {
            var type = GetHintGeneratingType(descr);

            if (type != null)
            {
                // The generator type must implement IHintGenerator; otherwise hint is null and the
                // call below throws.
                IHintGenerator hint = Activator.CreateInstance(type) as IHintGenerator;
                // Headers are built from the descriptor alone, while cell hints use the value read
                // from data.
                return bIsHeader ? 
                    hint.GetHintHeaderValue(descr, String.Empty) :
                    hint.GetHintValue(_backingDataRoot, descr.GetValue(data));
            }
            return null;
        }

        /// <summary>
        /// pendant to GetHint for properties that use an IDisplayableValueFilter...
        /// </summary>
        /// <param name="descr"></param>
        /// <returns>the property displayable value filter or null, if none is defined</returns>
        public IDisplayableValueFilter GetDisplayValueFilter(DataEntity data, PropertyDescriptor descr)
        {
            var type = GetHintGeneratingType(descr);

            // A splitter type that is not also a display filter yields null here.
            if (type != null && typeof (IDisplayableValueFilter).IsAssignableFrom(type))
            {
                return Activator.CreateInstance(type) as IDisplayableValueFilter;
            }
            return null;
        }
    }
}
