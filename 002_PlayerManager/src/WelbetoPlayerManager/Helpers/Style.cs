using System.Text;

namespace Eco.Welbeto.PlayerManager.Helpers
{
    public class Style
    {
        public static string FormatMembersMaxPerLine(HashSet<string> namesSet, int maxPerLine)
        {
            string oldText = string.Join(", ", namesSet);
            return FormatMaxPerLine(maxPerLine, ',', oldText);
        }

        public static string FormatMaxPerLine(int maxPerLine, char separator, string targetText)
        {
            StringBuilder text = new (targetText);
            int newLineCount = 0;
            for (int i = 0; i < text.Length; i++)
            {                
                if (text[i] == separator)
                {
                    newLineCount++;
                }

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
