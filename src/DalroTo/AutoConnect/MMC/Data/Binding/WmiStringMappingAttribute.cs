/*
 * Attributes that map raw property values to display text and to UI controls, and
 * WmiValueTranslator, which reads them. String mappings turn a value into text looked up in the
 * resource manager, using simple, joined-array or bitmask matching. Control mappings turn a
 * property value into a control value, and a control value back into a property value; bitmask
 * mappings pick one mask per control by position in Controls. Every comparison goes through
 * IsMatch. In each translator, the first applicable attribute in the given sequence wins, so the
 * order of the sequence matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class WmiMultiplePropertyNamesAttribute : System.Attribute
    {
        public string AggregateFormat { get; }
        public string[] Names { get; }

        public WmiMultiplePropertyNamesAttribute(string aggregateFormat, params string[] names)
        {
            AggregateFormat = aggregateFormat;
            Names = names;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class WmiStringMappingAttribute : System.Attribute
    {
        public object Value { get; }

        public object Translation { get; }
        /// <summary>
        /// Text placed between joined translations; the constructors without a separator argument
        /// use a comma followed by a space.
        /// </summary>
        public string SeperatorString { get; }
        public bool IsBitmask { get; set; }

        /// <summary>
        /// Single form: Translation holds one resource key.
        /// </summary>
        public WmiStringMappingAttribute(object value, string translation)
        {
            Value = value;
            Translation = translation;
            SeperatorString =", ";
        }

        /// <summary>
        /// Array form with the default separator; Translation then holds a string array of resource
        /// keys.
        /// </summary>
        public WmiStringMappingAttribute(object value, params string[] translation)
            : this(value, ", ".ToCharArray(), translation)
        {
        }

        /// <summary>
        /// The separator characters are joined into one string, e.g. {';', ' '} becomes "; ".
        /// </summary>
        public WmiStringMappingAttribute(object value, char[] seperator, params string[] translation)
        {
            Value = value;
            Translation = translation;
            SeperatorString = new string(seperator);
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class WmiControlMappingAttribute : System.Attribute
    {
        /// <summary>
        /// Value that selects this mapping; for bitmask mappings, an int array of masks whose
        /// positions line up with Controls.
        /// </summary>
        public object Value { get; }
        /// <summary>
        /// Value handed to the control on a match; when it is null, the reduced property value
        /// itself is passed through.
        /// </summary>
        public object ControlValue { get; }

        public string[] Controls { get; }

        public bool IsBitmask { get; set; }
        public ControlMappingAction Action { get; set; }

        /// <summary>
        /// When this and WriteablePropertyValue are both set, writing the control sets only this
        /// property: to WriteablePropertyValue if the control matches ExpectedControlValue,
        /// otherwise to WriteablePropertyValueNegated or the old value.
        /// </summary>
        public string WriteablePropertyName { get; set; }
        public object WriteablePropertyValue { get; set; }
        public object WriteablePropertyValueNegated { get; set; }
        /// <summary>
        /// When non-null, it takes the place of ControlValue in the bitmask write check and removes
        /// the need for the control value to equal ControlValue.
        /// </summary>
        public object ExpectedControlValue { get; set; }
        public object ControlEnabledStateConstraint { get; set; }
        public object ControlVisibilityConstraint { get; set; }

        public WmiControlMappingAttribute()
        {
            // Mappings act in both directions unless a narrower Action is set by name.
            Action = ControlMappingAction.Read | ControlMappingAction.Write;
        }

        public WmiControlMappingAttribute(object value, object controlValue, params string[] controls)
            : this()
        {
            Value = value;
            ControlValue = controlValue;
            Controls = controls;
            IsBitmask = false;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class OverrideValueIfAttribute : System.Attribute
    {
        /// <summary>
        /// Property is read through FilterValue's callback; if its value matches HasValue (null
        /// matches anything), NewValue replaces the value being shown.
        /// </summary>
        public string Property { get; set; }
        public object HasValue { get; set; }
        public object NewValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class CopyableToRemoteAttribute : System.Attribute
    {
        public string OverridePropertyName { get; set; }
        public DalroTo.MMC.AutoConnect.Data.Retriever.ClassType ClassType{ get; set; }
        public CopyableToRemoteAttribute()
        {
            ClassType = DalroTo.MMC.AutoConnect.Data.Retriever.ClassType.Default;
        }
    }


    static class WmiBindingMetadata
    {
        /// <summary>
        /// Yields the control names of every control mapping on the type in attribute order,
        /// keeping duplicates.
        /// </summary>
        public static IEnumerable<string> TypeToControlNames(AutoConnectWmiPropertyType type)
        {
            foreach (var attr in DalroTo.AutoConnect.MMC.Types.Helpers.AllOfType<WmiControlMappingAttribute>(type))
                foreach (String control in attr.Controls)
                    yield return control;
        }

        public static string TypeToJumpTarget(AutoConnectWmiPropertyType type)
        {
            // Null when the type carries no jump attribute.
            return DalroTo.AutoConnect.MMC.Types.Helpers.AllOfType<JumpToControlAttribute>(type).FirstOrDefault()?.ControlName;
        }
    }

    public class WmiValueTranslator
    {
        public delegate TResult ActionWithResult<TParam, TResult>(TParam param);

        #region overloads for matching the attribute value
        /// <summary>
        /// Null expected matches anything. Otherwise the match is true if current equals expected
        /// converted to current's type, if both are strings that are equal ignoring case, or if
        /// expected, used as a regular expression, matches current. For example, "1" matches the
        /// int 1 by conversion, and "^Ready" matches "Ready now" as a pattern. Exceptions from the
        /// conversion and regex steps count as no match.
        /// </summary>
        private static bool IsMatch(object expected, object current)
        {
            bool ret = false;

            if (expected == null)
                return true; // matches always
            
            try
            {
                // ChangeType throws for incompatible pairs such as "abc" to int, and
                // current.GetType throws for a null current; both cases fall through to the later
                // checks.
                ret = current.Equals(Convert.ChangeType(expected, current.GetType()));
            }
            catch { }

            // default comparison (literal)
            if (!ret && expected is string && current is string)
                ret = String.Compare(current as string, expected as string, StringComparison.OrdinalIgnoreCase) == 0;

            // regex comparison (patter)
            if (!ret)
            {
                try
                {
                    // A non-string expected becomes a null pattern, so the constructor throws and
                    // the catch leaves ret false.
                    var regex = new System.Text.RegularExpressions.Regex(expected as string);
                    ret = regex.IsMatch(current as string);
                }
                catch { }
            }

            // Array of posssible values
            if ((expected.GetType().IsArray) && (current != null))
                ret = (expected as Array).Cast<object>().Any(v => Convert.ChangeType(v, current.GetType()).Equals(current));

            return ret;
        }
        #endregion

        /// <summary>
        /// Returns the resource text for the single key when the value matches, or null so the
        /// caller moves on to the next attribute.
        /// </summary>
        private static string TranslateSimple(WmiStringMappingAttribute attr, object value)
        {
            // Backward compatibility
            if ((attr.Value as string) == "*")
                return MMC.Data.Resources.ResourceManager.GetString(attr.Translation as string);

            // Match the current value
            if (IsMatch(attr.Value, value))
                return MMC.Data.Resources.ResourceManager.GetString(attr.Translation as string);

            // No. No match
            return null;
        }

        /// <summary>
        /// Handles attributes where Value or Translation is an array: an array Translation yields
        /// all its keys translated and joined, and a single key yields one translation.
        /// </summary>
        private static string TranslateComplex(WmiStringMappingAttribute attr, object value)
        {
            var valueMatches = IsMatch(attr.Value, value);

            // Combine all translations into a bunch of comma seperated strings
            if ((attr.Translation.GetType().IsArray) && valueMatches)
            {
                // Each step prepends the separator, so keys ["A","B"] with ", " build ", tA, tB",
                // and the leading separator is cut off below to leave "tA, tB".
                string responseString = (attr.Translation as string[])?.Aggregate(string.Empty, (a, b) => string.Format("{0}{1}{2}", a, attr.SeperatorString, MMC.Data.Resources.ResourceManager.GetString(b)));

                if ((responseString != null) && (responseString.Length > attr.SeperatorString.Length))
                    responseString = responseString.Substring(attr.SeperatorString.Length);

                return responseString;
            }

            if (valueMatches)
                return MMC.Data.Resources.ResourceManager.GetString(attr.Translation as string);

            return null;
        }

        /// <summary>
        /// Value must be a uint array of masks paired by index with resource keys. For masks {1,
        /// 4}, keys {"X", "Y"} and value 5, both texts are joined; value 2 sets no listed bit and
        /// yields null.
        /// </summary>
        private static string TranslateBitmask(WmiStringMappingAttribute attr, object value)
        {
            // If either are not an array we cannot continue
            if (!attr.Translation.GetType().IsArray || !attr.Value.GetType().IsArray)
                return null;

            uint[] masks = attr.Value as uint[];
            string[] translations = attr.Translation as string[];

            // Limit the operation to arrays of the same size
            if ((masks == null) || (translations == null))
                throw new ArgumentNullException(string.Format("{0} or {1} is null.", nameof(attr.Value), nameof(attr.Translation)));

            if (masks.Length != translations.Length)
                throw new ArgumentOutOfRangeException("value", "masks and values count must match.");

            List<string> responseStrings = new List<string>();
            // Convert.ToUInt32 throws for negative or non-numeric values, and that exception
            // propagates to the caller.
            uint bitmask = Convert.ToUInt32(value);

            for (var i = 0; i < masks.Length; ++i)
            {
                if ((masks[i] & bitmask) != 0)
                    responseStrings.Add(MMC.Data.Resources.ResourceManager.GetString(translations[i]));
            }

            // With no bit set, null is returned, and TranslateToHumanReadable then tries the next
            // attribute.
            if (responseStrings.Count > 0)
                return responseStrings.Aggregate((a, b) => a + attr.SeperatorString + b);

            return null;
        }

        /// <summary>
        /// Booleans become 1 or 0 before formatting, so the format "{0}/{1}" with true and 7 gives
        /// "1/7".
        /// </summary>
        internal static string MergeMultipleValues(IEnumerable<object> values, string aggregationString)
        {
            var formatParameters = values.ToArray().Select(e => (e is bool) ? ((bool)e ? 1 : 0) : e);

            return string.Format(aggregationString, formatParameters.ToArray());
        }

        #region To Human Readable
        // Generic attribute-based translation
        public static string TranslateToHumanReadable(IEnumerable<WmiStringMappingAttribute> attrs, object value)
        {
            // Attribute order matters: the first non-null translation wins; an unmatched bitmask
            // passes on to the next attribute. Without any match, the value's own text is
            // returned.
            foreach (WmiStringMappingAttribute attr in attrs)
            {
                string translation;

                if (attr.IsBitmask)
                {
                    translation = TranslateBitmask(attr, value);

                    if (translation == null)
                        continue;
                }
                else if (attr.Value.GetType().IsArray || attr.Translation.GetType().IsArray)
                {
                    translation = TranslateComplex(attr, value);
                }
                else
                {
                    translation = TranslateSimple(attr, value);
                }

                if (translation != null)
                    return translation;
            }

            return value?.ToString();
        }
        #endregion

        #region To Control Value
        /// <summary>
        /// Reduces the value, then returns the result of the first mapping that lists controlName,
        /// allows reading and matches. A null result means no mapping applied.
        /// </summary>
        public static object TranslateToControlValue(IEnumerable<WmiControlMappingAttribute> attrs, string controlName, object value, ref bool bConstraintSucc, ref bool bVisible, string aggregationFormat = null)
        {
            // if the value is a list containing a single item, just pop the first item in the list
            object val = (value is IEnumerable<object> && ((IEnumerable<object>)value).Count() <= 1) ? ((IEnumerable<object>)value).FirstOrDefault() : value;

            // in case we still somehow try to pass a list, compile a new format string
            if (val is IEnumerable<object>)
                val = MergeMultipleValues(val as IEnumerable<object>, aggregationFormat);

            // apply the actual translation to the control
            foreach (WmiControlMappingAttribute attr in attrs)
            {
                if (attr.Controls.Contains(controlName))
                {
                    // Control is bound to this property
                    if ((attr.Action & ControlMappingAction.Read) == ControlMappingAction.Read)
                    {
                        var valueMatches = IsMatch(attr.Value, val);

                        // For bitmasks, val must be a boxed uint, and Value an int array. The mask
                        // is the element at the control's position in Controls, and all of its
                        // bits must be set. With Value {1, 2}, Controls {"a", "b"} and val 3,
                        // control "b" gets mask 2, and 2 & 3 == 2 gives a match.
                        if (attr.IsBitmask)
                        {
                            uint bitmask = (uint)val;
                            // A control position past the end of the mask array gives mask 0,
                            // which always counts as a match.
                            int mask = ((attr.Value as Array).Cast<int>()).ElementAtOrDefault(attr.Controls.ToList().IndexOf(controlName));
 
                            valueMatches = ((mask & bitmask) == mask);
                        }

                        if (valueMatches)
                            return attr.ControlValue ?? val;
                    }                   
                }
            }

            return null;
        }

        // Generic attribute-based translation
        public static object TranslateToControlValue(IEnumerable<WmiControlMappingAttribute> attrs, string controlName, object value, string aggregationFormat = null)
        {
            // The same local is passed for both ref flags because its result is discarded.
            bool dummy = true;

            return TranslateToControlValue(attrs, controlName, value, ref dummy, ref dummy, aggregationFormat);
        }
        #endregion

        #region From Control Value
        // Generic attribute-based translation
        public static object TranslateControlValueToWmiValue(IEnumerable<WmiControlMappingAttribute> attrs, string propertyName, string controlName, object controlValue, object oldValue)
        {
            // The first mapping that lists the control and allows writing decides the result; null
            // is returned when none applies.
            foreach (WmiControlMappingAttribute attr in attrs)
            {
                if (attr.Controls.Contains(controlName) && (attr.Action & ControlMappingAction.Write) == ControlMappingAction.Write)
                {
                    // Control is bound to this property
                    if (attr.IsBitmask && (attr.Value is Array) && oldValue != null)
                    {

                        // combine values using bitmask
                        int mask = ((attr.Value as Array).Cast<int>()).ElementAtOrDefault(attr.Controls.ToList().IndexOf(controlName));
                        object expected = attr.ExpectedControlValue ?? attr.ControlValue;

                        if (expected != null)
                        {
                            // The old value gets the control's bit set, and the bit is cleared
                            // again when the control does not match. For example, old value 5 with
                            // mask 2 gives 7 if the control matches, or 5 if it does not.
                            int combine = Convert.ToInt32(oldValue) | mask;

                            // if the negation does not match the bit is removed from the result
                            // Example:
                            //  * a Checkbox is bitmask bound to "(a | b | c) == d" where "a", "b" and "c" are the flags
                            //  * unchecking the Checkbox would result in "(a | b | c) != d" and thus "a" is not set

                            if (!IsMatch(expected, controlValue))
                                combine &= ~mask;

                            return combine;
                        }
                    }

                    // controlValue must be non-null here, since Equals is called on it.
                    if (attr.ExpectedControlValue != null || controlValue.Equals(attr.ControlValue))
                    {
                        // Does the attribute bind the control to a single property?
                        if (attr.WriteablePropertyName != null && attr.WriteablePropertyValue != null)
                        {
                            // A mapping aimed at a different property is skipped, so a later
                            // attribute can handle this one.
                            if (attr.WriteablePropertyName != propertyName)
                                continue; 

                            if (IsMatch(attr.ExpectedControlValue, controlValue))
                                return attr.WriteablePropertyValue;

                            return attr.WriteablePropertyValueNegated ?? oldValue;                            
                        }

                        // No, the attribute binds the control to two properties
                        return attr.Value ?? controlValue;
                    }                   
                }
            }

            return null;
        }
        #endregion

        #region xxForDisplay helpers
        // Filters typically requested properties with given filters
        public static T FilterValue<T>(IEnumerable<OverrideValueIfAttribute> attrs, ActionWithResult<string, object> getPropertyFunc, T value) where T : class
        {
            
            // The callback is invoked once per attribute until the first match; NewValue must be
            // null or castable to T, or the cast throws.
            foreach (OverrideValueIfAttribute attr in attrs)
            {
                object getValue = getPropertyFunc.Invoke(attr.Property);

                if (IsMatch(attr.HasValue, getValue))
                {
                    return (T)attr.NewValue;
                }
            }

            return value;
        }
        #endregion
    }
}
