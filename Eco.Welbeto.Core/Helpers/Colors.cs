using System.Globalization;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Colors given by admins: a HEX color code or one of the 16 color names.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// Case-insensitive, so "Red", "red" and "RED" all match.
        /// </summary>
        private static readonly Dictionary<string, string> names = new(StringComparer.OrdinalIgnoreCase)
        {
            ["black"] = "#000000", ["silver"] = "#C0C0C0", ["gray"] = "#808080", ["white"] = "#FFFFFF",
            ["maroon"] = "#800000", ["red"] = "#FF0000", ["purple"] = "#800080", ["fuchsia"] = "#FF00FF",
            ["green"] = "#008000", ["lime"] = "#00FF00", ["olive"] = "#808000", ["yellow"] = "#FFFF00",
            ["navy"] = "#000080", ["blue"] = "#0000FF", ["teal"] = "#008080", ["aqua"] = "#00FFFF",
        };

        /// <summary>The HEX code of the color ("#RRGGBB" or "#RRGGBBAA"), or null if it is not a valid color.</summary>
        public static string ReturnHtmlColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color)) return null;
            color = color.Trim();
            // Names are checked before HEX: "red" gives "#FF0000".
            if (names.TryGetValue(color, out var hex)) return hex;
            // The '#' is optional, and every leading '#' is removed. "ff8800", "#ff8800" and
            // "##ff8800" all give "#ff8800", with the letter case kept.
            var digits = color.TrimStart('#');
            // Only 6 or 8 digits are accepted. Short forms such as "#FFF" return null.
            bool isHex = digits.Length is 6 or 8 && int.TryParse(digits[..6], NumberStyles.HexNumber, null, out _) && (digits.Length == 6 || int.TryParse(digits[6..], NumberStyles.HexNumber, null, out _));
            return isHex ? "#" + digits : null;
        }

        /// <summary>The HEX code of the color, or white if it is not a valid color.</summary>
        public static string ReturnValidColor(string color) => ReturnHtmlColor(color) ?? "#FFFFFF";
    }
}
