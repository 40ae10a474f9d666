using System.Text;

namespace Eco.Welbeto.Helpers
{
    public static partial class Format
    {
        /// <summary>The name as typed, without the spaces and quotes around it.</summary>
        public static string TrimName(string name) => name?.Trim().Trim('"', '\'').Trim();

        /// <summary>Breaks the text into lines of <paramref name="maxPerLine"/> items: a line break replaces the space after every n-th separator.</summary>
        public static string FormatNewLineEveryNSpaces(int maxPerLine, char separator, string targetText)
        {
            StringBuilder text = new(targetText);
            int newLineCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == separator)
                    newLineCount++;

                if (newLineCount == maxPerLine)
                {
                    _ = text.Remove(i + 1, 1);
                    _ = text.Insert(i + 1, "<br>");
                    newLineCount = 0;
                }
            }
            return text.ToString();
        }
    }
}
