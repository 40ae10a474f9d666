using System.Text;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Text layout for chat and info panels.
    /// </summary>
    public static partial class Format
    {
        /// <summary>Two columns: the name and that many tabs, the value and that many tabs, then the extra text.</summary>
        public static string TextDisplayColumn(string name, int nameTabs, string value, int valueTabs, string extra = null)
            => name + new string('\t', nameTabs) + value + new string('\t', valueTabs) + extra;

        /// <summary>The name as typed, without the spaces and quotes around it.</summary>
        public static string TrimName(string name) => name?.Trim().Trim('"', '\'').Trim();

        /// <summary>Breaks the text into lines of <paramref name="maxPerLine"/> items: a line break replaces the space after every n-th separator.</summary>
        public static string FormatNewLineEveryNSpaces(int maxPerLine, char separator, string targetText)
        {
            // Edits are made in place while scanning. With maxPerLine 2 and separator ',', "a, b,
            // c, d" becomes "a, b,<br>c, d".
            StringBuilder text = new (targetText);
            int newLineCount = 0;
            for (int i = 0; i < text.Length; i++)
            {                
                if (text[i] == separator)
                {
                    newLineCount++;
                }

                // A maxPerLine of 0 or less leaves the text unchanged. A separator that is the
                // last character gets no break. Null text gives "".
                if (maxPerLine > 0 && newLineCount == maxPerLine && i + 1 < text.Length)
                {
                    // Removes the one character after the separator, whatever it is; a space is
                    // expected there.
                    _ = text.Remove(i + 1, 1);
                    _ = text.Insert(i + 1, "<br>");
                    newLineCount = 0;
                }
            }
            return text.ToString();
        }

        /// <summary>The name, then <paramref name="ident"/> spaces, then the value.</summary>
        public static string TextColumnIdent(string name, int ident, string value) => name + new string(' ', ident) + value;
    }
}
