// Stand-in of the Eco server's text helpers (Eco.Shared.Utils): coloured texts and texts that copy to the clipboard.
namespace Eco.Shared.Utils
{
    public static partial class Text
    {
        /// <summary>"name: value" that copies <paramref name="toCopy"/> when clicked.</summary>
        public static string CopyToClipBoard(string name, object value, string toCopy) => Link($"{name}: {value}", toCopy);

        /// <summary>The text in the colour (a name or a hex code, with or without "#").</summary>
        public static string Color(string color, object text) => $"<color={(color.Length == 6 && !color.StartsWith('#') ? "#" + color : color)}>{text}</color>";
    }
}
