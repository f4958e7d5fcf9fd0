/*
 * Builds objects of a chosen type from CSV text. The first row names the columns, and each later
 * row becomes one new instance whose properties are filled column by column. A column name comes
 * from a name attribute on a property, or from the property name when it has none. Each cell is
 * converted, then passed through an optional filter on the property before it is set. Import is
 * lazy, so parsing and logging happen only as the result is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.Converters.Import
{
    public static class CommaSeperatedValuesDataSource
    {
        public static IEnumerable<MatchingDynamicPrinterMatrix> ImportDynamicPrinterMatrix(string csvContent)
        {
            return ImportAnything<MatchingDynamicPrinterMatrix>(csvContent);
        }

        public static IEnumerable<MatchingMapAdditionalPrinters> ImportMappingAdditionalPrinters(string csvContent)
        {
            return ImportAnything<MatchingMapAdditionalPrinters>(csvContent);
        }

        /// <summary>
        /// Header checking is all-or-nothing: an empty source, or any header cell that matches no
        /// column name, ends the sequence with an error and no rows.
        /// </summary>
        private static IEnumerable<T> ImportAnything<T>(string csvContent)
        {
            // Quotes get no special handling, so a comma inside a quoted value still splits the
            // field.
            TextFieldParser csv = new TextFieldParser(new StringReader(csvContent))
            {
                Delimiters = new[] { "," },
                HasFieldsEnclosedInQuotes = false
            };
            var propLookup = CreatePropertyInfoLookupFor(typeof(T));

            string[] headerFields = csv.ReadFields();

            if (headerFields == null || headerFields.Length == 0)
            {
                Log.Err(string.Format("Invalid source: {0}", csvContent));
                yield break;
            }
            IEnumerable<string> unexpectedFields = headerFields.Where(e => !propLookup.ContainsKey(e));
            if (unexpectedFields.Any())
            {
                Log.Err(string.Format("Unexpected field found in source file: {0}", string.Join(",", unexpectedFields.ToArray())));
                yield break;
            }

            // Empty index array, used to read and write properties that are not indexed.
            object[] valueOmega = new object[] { };

            while (!csv.EndOfData)
            {
                int i = 0;
                string[] fields = csv.ReadFields();
                // A row that comes back null, or whose first cell is blank, is logged and skipped
                // instead of producing an instance.
                if (string.IsNullOrEmpty(fields?.FirstOrDefault()))
                {
                    Log.Warn(string.Format("Skipped line while importing: {0}", string.Join(",", fields ?? new string[] { })));
                    continue;
                }
                // T needs a public parameterless constructor, and properties with no column keep
                // whatever that constructor set.
                var value = (T)Activator.CreateInstance(typeof(T));

                foreach (string fieldVal in fields)
                {
                    // Cells are matched to headers by position, so the nth cell always goes to the
                    // property of the nth header.
                    DalroTo.MMC.CoreUI.Tools.Tuple<PropertyInfo, CommaSeperatedValueNameAttribute> infos = propLookup[headerFields[i++]];
                    PropertyInfo prop = infos.First;
                    CommaSeperatedValueNameAttribute attr = infos.Second;
                    // The current property value is passed in so that several bitmask columns
                    // mapped to one int property each change only their own bit.
                    var newValue = ConvertTo(fieldVal, prop.PropertyType, prop.GetValue(value, valueOmega), attr);

                    var filterTypeOrDefault = prop.GetCustomAttributes(true).OfType<TypeFilterAttribute>().FirstOrDefault()?.FilterType;
                    if (filterTypeOrDefault != null)
                    {
                        // The converted value is kept if the filter type does not implement
                        // IDisplayableValueFilter or returns null.
                        newValue = (Activator.CreateInstance(filterTypeOrDefault) as IDisplayableValueFilter)?.GetPersistableValue(null, null, newValue, null) ?? newValue;
                    }

                    prop.SetValue(value, newValue, valueOmega);
                }

                yield return value;
            }
        }

        /// <summary>
        /// Sets every property not marked Browsable(false) back to its type default: a new zero
        /// value for value types, null otherwise.
        /// </summary>
        private static void ResetValuesOf(object inst)
        {
            foreach (PropertyInfo prop in inst.GetType().GetProperties())
            {
                if (!prop.GetCustomAttributes(true).OfType<BrowsableAttribute>().Any(n => !n.Browsable))
                {
                    prop.SetValue(inst, prop.PropertyType.IsValueType ? Activator.CreateInstance(prop.PropertyType) : null, new object[] { });
                }

            }
        }

        /// <summary>
        /// "true" or "false", in any case, becomes a boolean changed to the target type, so an int
        /// target gets 1 or 0; any other value goes straight through Convert.ChangeType.
        /// </summary>
        private static object ConvertTo(object value, Type targetType, object oldValue, CommaSeperatedValueNameAttribute attr)
        {
            object result = null;
            if (value is string)
            {
                if ((value as string).ToLower() == "true")
                {
                    result = Convert.ChangeType(true, targetType);
                }
                if ((value as string).ToLower() == "false")
                {
                    result = Convert.ChangeType(false, targetType);
                }
            }
            if ((attr is CommaSeperatedValueBitmaskAttribute) && result is int && oldValue is int)
            {
                int mask = (attr as CommaSeperatedValueBitmaskAttribute).Mask;
                // True sets the mask bit and false clears it, keeping the other bits: with old
                // value 5 and mask 2, "true" gives 7 and "false" gives 5.
                result = (((int)oldValue | mask) & ((int)result == 0 ? ~mask : -1));
            }
            return result ?? Convert.ChangeType(value, targetType);
        }

        /// <summary>
        /// A property with several name attributes is reachable under each name, and Dictionary.Add
        /// throws if two properties claim the same name.
        /// </summary>
        private static IDictionary<string, DalroTo.MMC.CoreUI.Tools.Tuple<PropertyInfo, CommaSeperatedValueNameAttribute>> CreatePropertyInfoLookupFor(Type type)
        {
            var result = new Dictionary<string, DalroTo.MMC.CoreUI.Tools.Tuple<PropertyInfo, CommaSeperatedValueNameAttribute>>();
            foreach (PropertyInfo prop in type.GetProperties())
            {
                IEnumerable<CommaSeperatedValueNameAttribute> names = prop.GetCustomAttributes(true).OfType<CommaSeperatedValueNameAttribute>();
                if (names.Any())
                {
                    foreach (CommaSeperatedValueNameAttribute attr in names)
                    {
                        result.Add(attr.Name, DalroTo.MMC.CoreUI.Tools.Tuple.New(prop, attr));
                    }
                }
                else
                {
                    result.Add(prop.Name, DalroTo.MMC.CoreUI.Tools.Tuple.New<PropertyInfo, CommaSeperatedValueNameAttribute>(prop, null));
                }
            }
            return result;
        }
    }
}
