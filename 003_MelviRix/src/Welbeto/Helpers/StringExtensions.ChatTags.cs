using System.Globalization;

namespace Eco.Welbeto.Helpers
{
    public static partial class StringExtensions
    {
        /// <summary>Each word starting with a capital letter ("admin team" to "Admin Team").</summary>
        public static string ToTitleCase(this string text) => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);

        /// <summary>True when the text equals one of the values.</summary>
        public static bool EqualsAny(this string text, IEqualityComparer<string> comparer, IEnumerable<string> values) => values.Any(v => comparer.Equals(text, v));
    }
}
