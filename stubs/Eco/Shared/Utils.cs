// Stand-in of the Eco server's helpers (Eco.Shared, Eco.Shared.Utils) that WelbetoToolbox calls: the server's
// version, coloured texts and texts that copy to the clipboard, and collection helpers.
namespace Eco.Shared
{
    public static class EcoVersion
    {
        public static string VersionNumber => "0.11.0";
        public static Version Version => new(VersionNumber);
    }
}

namespace Eco.Shared.Utils
{
    public static partial class Text
    {
        /// <summary>A text that copies <paramref name="link"/> when clicked.</summary>
        public static string Link(string text, string link) => $"<link=\"{link}\">{text}</link>";

        /// <summary>"name: value" that copies <paramref name="toCopy"/> when clicked.</summary>
        public static string CopyToClipBoard(string name, object value, string toCopy) => Link($"{name}: {value}", toCopy);

        /// <summary>The text in the colour (a name or a hex code, with or without "#").</summary>
        public static string Color(string color, object text) => $"<color={(color.Length == 6 && !color.StartsWith('#') ? "#" + color : color)}>{text}</color>";
    }

    public static partial class EnumerableExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList()) action(item);
        }
    }
}
