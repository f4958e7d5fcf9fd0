/*
 * Adds a flags-enum test that reports whether any of several flag values is fully set in a value.
 */
using System;
using System.Linq;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public static class HasFlagExtention
    {
        /// <summary>
        /// Returns true as soon as one flag has all its bits in _flags, e.g. 0b011 with 0b010 gives
        /// true, and a zero flag always matches. The type checks run inside the loop, so an empty
        /// flags array returns false without validating T.
        /// </summary>
        public static bool HasFlag<T>(this T _flags, params T[] flags) where T : struct, IConvertible
        {
            foreach (var flag in flags)
            {
                if (typeof(T).IsEnum == false)
                    throw new NotSupportedException(typeof(T).ToString());
                else if (typeof(T).GetCustomAttributes(typeof(FlagsAttribute), false).Any() == false)
                    throw new NotSupportedException("Enum requires FlagsAttribute.");
                else if (_flags.GetType() != flag.GetType())
                    throw new NotSupportedException("Types of Enums must be equal.");

                if (_flags is long ? InternalHasFlag(Convert.ToInt32(_flags), Convert.ToInt32(flag)) : InternalHasFlag(Convert.ToInt64(_flags), Convert.ToInt64(flag)))
                    return true;
            }
            return false;
        }

        private static bool InternalHasFlag(int _flags, int flags) => (_flags & flags) == flags;

        private static bool InternalHasFlag(long _flags, long flags) => (_flags & flags) == flags;
    }
}
