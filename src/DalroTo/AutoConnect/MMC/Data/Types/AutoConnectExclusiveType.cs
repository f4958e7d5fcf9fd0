/*
 * Wraps a primitive value in an object that can be told apart by type yet still converts like a
 * number. CustomValueType is the untyped base, with a FromAny factory hook and the Is type test.
 * CustomValueType<T> implements IConvertible by passing Value to the matching Convert method, so
 * Convert.ChangeType can turn it into primitives. ExclusiveValueType is the int form and is built
 * only from boxed ints.
 */
using System;

namespace DalroTo.AutoConnect.MMC.Data.Types
{
    public abstract class CustomValueType
    {
        public abstract CustomValueType FromAny(object o);

        public static bool Is(object o)
        {
            return o is CustomValueType;
        }
    }

    public abstract class CustomValueType<T> : CustomValueType, IConvertible
    {
        public T Value { get; set; }

        /// <summary>
        /// Int32 is reported regardless of T.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return TypeCode.Int32;
        }

        /// <summary>
        /// Returns true only when Value is an int equal to 1. A value of 2, 0 or any non-int Value
        /// gives false.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return (Value as int?) == 1;
        }

        public char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(Value);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(Value);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(Value);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(Value);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(Value);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(Value);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(Value);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(Value);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(Value);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(Value);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(Value);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(Value);
        }

        /// <summary>
        /// No date conversion exists, so this always throws.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public string ToString(IFormatProvider provider)
        {
            return Convert.ToString(Value);
        }

        /// <summary>
        /// When ChangeType yields null, as for a null Value and a reference target type, a new
        /// instance of the target type is created instead.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return Convert.ChangeType(Value, conversionType) ?? Activator.CreateInstance(conversionType);
        }
    }

    public class ExclusiveValueType : CustomValueType<int>
    {
        /// <summary>
        /// Only a boxed int is accepted; other types, including long or a string of digits, give
        /// null.
        /// </summary>
        public static ExclusiveValueType CreateFromAny(object o)
        {
            if (o is int)
            {
                return new ExclusiveValueType {Value = (int) o};
            }
            return null;
        }

        public override CustomValueType FromAny(object o)
        {
            return CreateFromAny(o);
        }
    }
}
