// Stand-in of the Eco server's Eco.Shared.Localization: localized strings, here kept as the text given.
using System.Globalization;

namespace Eco.Shared.Localization
{
    public readonly struct LocString
    {
        private readonly string text;
        public LocString(string text) => this.text = text ?? "";
        public static implicit operator string(LocString loc) => loc.ToString();
        public override string ToString() => text ?? "";
    }

    public static partial class Localizer
    {
        public static LocString DoStr(string text) => new(text);
        public static string LocalizeString(string text) => text;
        public static LocString Do(FormattableString text) => new(text?.ToString(CultureInfo.InvariantCulture));
        public static LocString NotLocalizedStr(string text) => new(text);
    }
}
