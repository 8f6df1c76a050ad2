using System;
using System.Globalization;

namespace quadaDex
{
    /// <summary>
    /// Conversion helpers used across the library. A conversion gives its default when the value
    /// is null, DBNull or cannot be converted.
    /// </summary>
    public static class VarExtension
    {
        /// <summary>
        /// Runs the conversion, or gives defValue for null, DBNull or a value it rejects.
        /// </summary>
        private static T ConvertOr<T>(object value, T defValue, Func<object, T> convert)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return convert(value);
            }
            catch
            {
                return defValue;
            }
        }

        public static int ToInt(this object value)
        {
            return value.ToInt(0);
        }

        /// <summary>
        /// A float or double is rounded (Convert rounds half to even), text must be a whole number.
        /// </summary>
        public static int ToInt(this object value, int defValue)
        {
            return ConvertOr(value, defValue, Convert.ToInt32);
        }

        public static long ToInt64(this object value)
        {
            return value.ToInt64(0);
        }

        public static long ToInt64(this object value, long defValue)
        {
            return ConvertOr(value, defValue, Convert.ToInt64);
        }

        public static decimal ToDecimal(this object value, decimal defValue)
        {
            return ConvertOr(value, defValue, Convert.ToDecimal);
        }

        public static double ToDouble(this object value, double defValue)
        {
            return ConvertOr(value, defValue, Convert.ToDouble);
        }

        public static DateTime ToDateTime(this object value, DateTime defValue)
        {
            return ConvertOr(value, defValue, Convert.ToDateTime);
        }

        /// <summary>
        /// Null, DBNull and values that are not a boolean give false.
        /// </summary>
        public static bool ToBool(this object value)
        {
            return ConvertOr(value, false, Convert.ToBoolean);
        }

        /// <summary>
        /// True for a whole number that fits in a long; "" and null are not.
        /// </summary>
        public static bool IsInt(this string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// An ordinal IndexOf, so the result does not depend on the current culture.
        /// </summary>
        public static int IndexOfEx(this string value, string find)
        {
            return value.IndexOf(find, StringComparison.Ordinal);
        }

        /// <summary>
        /// Formats a number such as a double or a decimal, e.g. 1.5 with "0.00" gives "1.50".
        /// </summary>
        public static string ToNString(this IFormattable value, string format)
        {
            return value.ToString(format, null);
        }

        /// <summary>
        /// Divides as floats, so 3.FloatDivision(2) is 1.5 rather than 1.
        /// </summary>
        public static float FloatDivision(this int value, int divisor)
        {
            return (float)value / divisor;
        }
    }
}
