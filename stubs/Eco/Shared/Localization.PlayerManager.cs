// Stand-in of the Eco server's Eco.Shared.Localization: empty strings, string builders and fold-out lists.
using System.Globalization;
using System.Text;

namespace Eco.Shared.Localization
{
    public readonly partial struct LocString
    {
        public static LocString Empty => new("");
        public int Length => ToString().Length;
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
        /// <summary>The items as one list that a player can fold out; here the items side by side.</summary>
        public static LocString FoldoutListLoc(this IEnumerable<LocString> items, string itemName) => new(string.Join(", ", items.Select(i => i.ToString())));
    }
}
