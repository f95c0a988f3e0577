/*
 * Adds a Contains overload that takes a StringComparison, and a case-insensitive literal replace.
 */
using System;

namespace JalveTec.Extensions
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string target, StringComparison comparisonType)
        {
            return source.IndexOf(target, comparisonType) >= 0;
        }

        public static string ReplaceCaseInsensitive(this string input, string oldValue, string newValue)
        {
            // Escaping makes oldValue match literally, and doubling "$" keeps substitution tokens
            // out of newValue. So replacing "a.b" with "$1" inserts the literal text $1.
            return System.Text.RegularExpressions.Regex.Replace(
                input: input,
                pattern: System.Text.RegularExpressions.Regex.Escape(oldValue),
                replacement: newValue.Replace("$", "$$"),
                options: System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );
        }
    }
}
