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
        public static int ToInt(this object value)
        {
            return value.ToInt(0);
        }

        /// <summary>
        /// A float or double is rounded (Convert rounds half to even), text must be a whole number.
        /// </summary>
        public static int ToInt(this object value, int defValue)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return Convert.ToInt32(value);
            }
            catch
            {
                return defValue;
            }
        }

        public static long ToInt64(this object value)
        {
            return value.ToInt64(0);
        }

        public static long ToInt64(this object value, long defValue)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return Convert.ToInt64(value);
            }
            catch
            {
                return defValue;
            }
        }

        public static decimal ToDecimal(this object value, decimal defValue)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return Convert.ToDecimal(value);
            }
            catch
            {
                return defValue;
            }
        }

        public static double ToDouble(this object value, double defValue)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return Convert.ToDouble(value);
            }
            catch
            {
                return defValue;
            }
        }

        public static DateTime ToDateTime(this object value, DateTime defValue)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return defValue;
                }
                return Convert.ToDateTime(value);
            }
            catch
            {
                return defValue;
            }
        }

        /// <summary>
        /// Null, DBNull and values that are not a boolean give false.
        /// </summary>
        public static bool ToBool(this object value)
        {
            try
            {
                if (value == null || value is DBNull)
                {
                    return false;
                }
                return Convert.ToBoolean(value);
            }
            catch
            {
                return false;
            }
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
