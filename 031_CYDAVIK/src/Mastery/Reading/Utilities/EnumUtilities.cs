/*
 * Generic wrappers around Enum.GetValues and Enum.Parse. The constraints only approximate an enum
 * type; the Enum calls check the type again at run time.
 */
using System;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    public static class EnumUtilities
    {
        public static TEnum[] EnumerateValues<TEnum>() where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            return (TEnum[]) Enum.GetValues(typeof(TEnum));
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively, also accepts numeric strings, and
        /// throws on unknown or null input.
        /// </summary>
        public static TEnum Parse<TEnum>(string value) where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            return (TEnum) Enum.Parse(typeof(TEnum), value);
        }

        public static TEnum ParseOrDefault<TEnum>(string value)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            TryParseEnum<TEnum>(value, out var result);
            return result;
        }

        /// <summary>
        /// Catches any exception from parsing and reports false with default, the enum's zero
        /// value. ParseOrDefault relies on this to return that value on failure.
        /// </summary>
        public static bool TryParseEnum<TEnum>(string value, out TEnum result)
            where TEnum : struct, IConvertible, IComparable, IFormattable
        {
            try
            {
                result = Parse<TEnum>(value);
                return true;
            }
            catch (Exception)
            {
                result = default;
                return false;
            }
        }
    }
}
