/*
 * String helpers for capitalizing, stripping characters by regex, cutting around a delimiter and
 * replacing the first match, all with ordinal searches.
 */
using System;
using System.Text.RegularExpressions;

namespace CYDAVIK.WordLayouts.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or empty input gives an empty string. Only the first character changes, so "hELLO"
        /// becomes "HELLO".
        /// </summary>
        public static string Capitalize(this string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            char[] letters = value.ToCharArray();
            letters[0] = char.ToUpper(letters[0]);
            return new string(letters);
        }
        
        /// <summary>
        /// Removes every run of characters other than ASCII letters, underscore and apostrophe,
        /// spaces included. For example, "don't stop 2" becomes "don'tstop".
        /// </summary>
        public static string RemoveSpecialCharacters(this string value)
        {
            var text = Regex.Replace(value, "[^a-zA-Z_']+", "", RegexOptions.Compiled);
            return text;
        }
        
        /// <summary>
        /// Removes every match of the caller's regex pattern.
        /// </summary>
        public static string RemoveSpecialCharacters(this string value, string pattern)
        {
            var text = Regex.Replace(value, pattern, "", RegexOptions.Compiled);
            return text;
        }
        
        /// <summary>
        /// Returns empty when the text is blank, the delimiter is absent or the delimiter starts
        /// the text. "key:value" with ":" gives "key".
        /// </summary>
        public static string SubstringBefore(this string text, string delimiter)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var indexDelimiter = text.IndexOf(delimiter, StringComparison.Ordinal); 
            if (indexDelimiter <= 0)
                return string.Empty;
            
            return text.Substring(0, indexDelimiter);
        }
        
        /// <summary>
        /// Uses the same index rule as SubstringBefore, so ":value" gives empty even though text
        /// follows the delimiter. "key:value" gives "value".
        /// </summary>
        public static string SubstringAfter(this string text, string delimiter)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var indexDelimiter = text.IndexOf(delimiter, StringComparison.Ordinal); 
            if (indexDelimiter <= 0)
                return string.Empty;
            
            return text.Substring(indexDelimiter + delimiter.Length);
        }

        /// <summary>
        /// Replaces only the earliest ordinal match: "a-b-c" with "-" to "+" gives "a+b-c".
        /// Whitespace-only text comes back as an empty string, not unchanged.
        /// </summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            var index = text.IndexOf(oldValue, StringComparison.Ordinal);
            if (index >= 0)
                return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);

            return text;
        }
    }
}
