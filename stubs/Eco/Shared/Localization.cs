// Stand-in of the Eco server's Eco.Shared.Localization: localized strings, here kept as the text given, string
// builders, fold-out lists and the server's shared texts (SharedLocs).
using System.Globalization;
using System.Text;

namespace Eco.Shared.Localization
{
    public readonly partial struct LocString
    {
        private readonly string text;
        public LocString(string text) => this.text = text ?? "";
        public static implicit operator string(LocString loc) => loc.ToString();
        public override string ToString() => text ?? "";
        public static LocString Empty => new("");
        public int Length => ToString().Length;
    }

    public static partial class Localizer
    {
        public static LocString DoStr(string text) => new(text);
        public static string LocalizeString(string text) => text;
        public static LocString Do(FormattableString text) => new(text?.ToString(CultureInfo.InvariantCulture));
        public static LocString NotLocalizedStr(string text) => new(text);

        /// <summary>A text shown as it is, not translated.</summary>
        public static LocString NotLocalized(FormattableString text) => new(text?.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Builds a text line by line.</summary>
    public partial class LocStringBuilder
    {
        private readonly StringBuilder text = new();
        public void AppendLineLoc(FormattableString line) => text.AppendLine(line.ToString(CultureInfo.InvariantCulture));
        public void AppendLineNTStr(string line) => text.AppendLine(line);
        public LocString ToLocString() => new(text.ToString());
    }

    public static partial class LocStringExtensions
    {
        public static LocString ToStringLoc(this StringBuilder builder) => new(builder.ToString());

        /// <summary>The items as one list that a player can fold out; here the items side by side.</summary>
        public static LocString FoldoutListLoc(this IEnumerable<LocString> items, string itemName) => new(string.Join(", ", items.Select(i => i.ToString())));
    }

    public static partial class SharedLocs
    {
        public static LocString Unauthorized => new("You are not authorized to do that.");
    }
}
