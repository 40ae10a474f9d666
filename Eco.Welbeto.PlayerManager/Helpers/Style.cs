/*
 * Joins a set of names with ', ' and passes the text to Format.FormatNewLineEveryNSpaces, with ','
 * as the separator and maxPerLine as the count. The set's enumeration order decides the order of
 * the names.
 */
using System.Text;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.PlayerManager.Helpers
{
    public class Style
    {
        public static string FormatMembersMaxPerLine(HashSet<string> namesSet, int maxPerLine)
        {
            string oldText = string.Join(", ", namesSet);
            return FormatMaxPerLine(maxPerLine, ',', oldText);
        }

        public static string FormatMaxPerLine(int maxPerLine, char separator, string targetText) => Format.FormatNewLineEveryNSpaces(maxPerLine, separator, targetText);
    }
}
