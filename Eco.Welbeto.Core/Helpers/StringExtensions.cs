using System.Globalization;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Extension forms of <see cref="Textual"/>'s localization.
    /// </summary>
    public static partial class StringExtensions
    {
        /// <summary>
        /// Thin forwarders to Textual; a change to localization belongs there, not here.
        /// </summary>
        public static string LocalizeStr(this string text) => Textual.LocalizeStr(text);

        /// <summary>
        /// Each selector is localized on its own before it is put into the text, as in
        /// Textual.LocalizeFormat.
        /// </summary>
        public static string LocalizeFormat(this string text, params string[] selectors) => Textual.LocalizeFormat(text, selectors);

        /// <summary>Each word starting with a capital letter ("admin team" to "Admin Team").</summary>
        public static string ToTitleCase(this string text) => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);

        /// <summary>True when the text equals one of the values.</summary>
        public static bool EqualsAny(this string text, IEqualityComparer<string> comparer, IEnumerable<string> values) => values.Any(v => comparer.Equals(text, v));
    }
}
